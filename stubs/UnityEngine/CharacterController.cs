// Stand-in for Unity's CharacterController (engine, not rebuilt): only a collider that can be switched off; the game moves with its own controllers.
namespace UnityEngine
{
	public class CharacterController : Collider
	{
	}
}
