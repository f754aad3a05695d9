// The form's method holder (SelfUpdater.Method.Methods); the form only constructs it.
namespace SelfUpdater.Method
{
	public class Methods
	{
	}
}
