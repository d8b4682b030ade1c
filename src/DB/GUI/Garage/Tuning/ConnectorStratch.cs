/*
 * Horizontal stretch sprite for connector lines, 0.0078sh thick; Crop passes the crop edges to the
 * material's _Crop, negating left and top.
 */
using UnityEngine;
using LanteTra.UI;

namespace DB.GUI.Garage.Tuning
{
	public class ConnectorStratch : StretchHorizontal
	{
		public ConnectorStratch() : base(0.0078f.hp())
		{
			SetSprite(MenuTuningTree.textureAtlas["connector.stretch"], 6f.p());
		}

		/// <summary>
		/// For overriding.
		/// </summary>
		public override void Crop ( StyleRect crop )
		{
			if (material != null)
				material.SetVector("_Crop", new Vector4(-crop.left, -crop.top, crop.right, crop.bottom));
		}
	}
}
