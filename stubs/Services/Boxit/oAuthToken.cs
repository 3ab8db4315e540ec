// Stand-in for the Boxit cloud storage client's oAuthToken (service, not rebuilt): the proof of sign-in that Link hands back.
namespace Boxit
{
	public class oAuthToken
	{
	}
}
