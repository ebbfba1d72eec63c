namespace Util {
    //=============================================================================
    /// This is a mimickry of the C++ STL Pair template class, which is used for
    /// quickly creating a two-object tuple. This functionality will help keep
    /// some classes a bit cleaner.
    //=============================================================================
    public class Pair<FType, SType> {
        /// <summary>
        /// Both fields are public and mutable. The parameterless constructor leaves them at
        /// default(FType) and default(SType).
        /// </summary>
        public Pair() { }

        public Pair(FType first, SType second) {
            first_ = first;
            second_ = second;
        }

        public FType first_;
        public SType second_;
    }
}
