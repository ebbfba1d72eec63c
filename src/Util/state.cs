/*
 * A base type for states whose enter, exit, pause and resume hooks are protected virtual with
 * empty bodies. Code in the same assembly triggers each hook through its internal call method,
 * which only forwards, so subclasses override just the hooks they need and the caller decides the
 * order.
 */
namespace Util
{
    /**
     * 상태값입니다.
     */
    public class State
    {
        #region construction

        public State()
        {
        }

        #endregion

        #region method

        internal void callEnter()
        {
            this.enter();
        }

        protected virtual void enter()
        {

        }

        internal void callExit()
        {
            this.exit();
        }

        protected virtual void exit()
        {

        }

        internal void callResume()
        {
            this.resume();
        }

        protected virtual void resume()
        {

        }

        internal void callPause()
        {
            this.pause();
        }

        protected virtual void pause()
        {

        }

        #endregion
    }
}
