/*
 * The modes a world can be stored in; Story is the default.
 */
namespace Blocksters.Terrain.chunk
{
	public enum WorldMode
	{
		Story, SinglePlayer, creative, hardcore, multiplayer, ClientServer, TEST
	}
}
