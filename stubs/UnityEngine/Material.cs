// Stand-in for Unity's Material (engine, not rebuilt): nothing is drawn; the colour and the shader properties set are kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, object> properties = new Dictionary<string, object>();

		public Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			properties = new Dictionary<string, object>(source.properties);
		}

		public Color color { get; set; }

		public void SetColor(string propertyName, Color value)
		{
			properties[propertyName] = value;
		}

		public void SetFloat(string propertyName, float value)
		{
			properties[propertyName] = value;
		}

		public void SetVector(string propertyName, Vector4 value)
		{
			properties[propertyName] = value;
		}

		public void SetTexture(string propertyName, Texture value)
		{
			properties[propertyName] = value;
		}
	}
}
