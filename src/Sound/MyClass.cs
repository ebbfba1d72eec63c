/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace Sound
{
	public class MyClass
	{
		public MyClass ()
		{
		}
	}
}
