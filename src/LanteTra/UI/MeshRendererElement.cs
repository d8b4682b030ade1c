using UnityEngine;

namespace LanteTra.UI
{
	/// <summary>
	/// Элемент, рисуемый своим мешем (меш, фильтр и рендерер из кэша объектов)
	/// </summary>
	public class MeshRendererElement : Element
	{
		protected override CashedObject InitGO()
		{
			return GetObject(CashedObjectContent.MeshObject);
		}

		/// <summary>
		/// Границы отсечения передаются в шейдер
		/// </summary>
		public override void Crop(StyleRect crop)
		{
			// Nothing is sent when there is no material or cropping is turned off.
			if (material == null || desableCroping) return;
			// Left and top are sent negated, unlike right and bottom.
			material.SetVector("_Crop", new Vector4(-crop.left, -crop.top, crop.right, crop.bottom));
		}
	}
}
