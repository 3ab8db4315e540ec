namespace UnityEngine.AnimBehaviours
{
	// Beam effect between two points: its length and whether it winds as a spiral. Drawing the line
	// is the renderer's part and is not rebuilt.
	public class LineWave : MonoBehaviour
	{
		public float lengh;
		public bool spiral;
	}
}
