using UnityEngine;

namespace LanteTra.UI
{
	/// <summary>
	/// Панель из спрайта, растянутого по 9 частям: углы постоянного размера, стороны и центр тянутся
	/// </summary>
	public class Panel : MeshRendererElement
	{
		/// <summary>
		/// These arrays are shared by all panels. Each panel fills them and then assigns them to
		/// its own mesh.
		/// </summary>
		static Vector3[] sVertex;
		static Vector2[] sUV;
		static int[] sTris;

		static Panel()
		{
			// A 4×4 vertex grid forms 9 cells, each made of two triangles.
			sVertex = new Vector3[16];
			sUV = new Vector2[16];
			sTris = new int[6 * 9];
			var t = 0;
			for (var row = 0; row < 3; row++)
				for (var col = 0; col < 3; col++)
				{
					// i is the cell's vertex at the lowest row and column. i + 4 is the next row
					// and i + 1 is the next column.
					var i = row * 4 + col;
					sTris[t++] = i + 4; sTris[t++] = i; sTris[t++] = i + 1;
					sTris[t++] = i + 4; sTris[t++] = i + 1; sTris[t++] = i + 5;
				}
		}

		public Texture texture;
		Unit borderSize;
		bool meshInited;

		public Panel(Unit borderSize)
		{
			cashedObject.meshRenderer.sharedMaterial = material = GetMaterial(shaderNormal);
			RenderMode_Reset();
			this.borderSize = borderSize;
		}

		public Panel(float borderSize) : this(new Unit(borderSize))
		{
		}

		void PrepareMesh()
		{
			Mesh mesh = cashedObject.mesh;
			mesh.vertices = sVertex;
			mesh.triangles = sTris;
			mesh.uv = sUV;
			meshInited = true;
		}

		public Panel SetBordrSize(Unit borderSize)
		{
			this.borderSize = borderSize;
			UpdateVertices();
			return this;
		}

		public Panel SetSprite(AtlasSprite sprite, Unit border)
		{
			return SetTexture(sprite.texture, sprite.uv, border);
		}

		public Panel SetSprite(AtlasSprite sprite, float border)
		{
			return SetTexture(sprite.texture, sprite.uv, new Unit(border));
		}

		public Panel SetTexture(Texture pTex, StyleRect rect, Unit border)
		{
			if (pTex != null)
				material.SetTexture("_MainTex", pTex);
			else
			{
				pTex = material.GetTexture("_MainTex");
				if (pTex == null) return this;
			}
			texture = pTex;

			// A pixel border is turned into a UV fraction: 16 px on a 256-wide texture gives
			// 0.0625.
			Vector2 cut = new Vector2(border.value, border.value);
			if (border.type == SUnit.pixel)
			{
				cut.x /= pTex.width;
				cut.y /= pTex.height;
			}

			float[] u = { rect.left, rect.left + cut.x, rect.right - cut.x, rect.right };
			// V runs from rect.top down to rect.bottom, so the inner lines move toward each other.
			float[] v = { rect.top, rect.top - cut.y, rect.bottom + cut.y, rect.bottom };
			for (var row = 0; row < 4; row++)
				for (var col = 0; col < 4; col++)
					sUV[row * 4 + col] = new Vector2(u[col], v[row]);

			// The mesh is set up on the first texture or size call, whichever comes first.
			if (!meshInited)
				PrepareMesh();
			cashedObject.mesh.uv = sUV;
			return this;
		}

		public override Element SetSize(Vector2 v2NS)
		{
			if (removed) return this;
			// The same size skips the vertex update.
			if (v2NS == v2Size) return this;
			base.SetSize(v2NS);
			UpdateVertices();
			return this;
		}

		void UpdateVertices()
		{
			var v2NS = v2Size;
			float border = borderSize.value;
			if (borderSize.type == SUnit.screenHeight)
				border *= owner.screenHeight;

			// The corners keep the border size and only the middle stretches. A size under twice
			// the border makes the inner lines cross.
			float[] x = { 0, border, v2NS.x - border, v2NS.x };
			float[] y = { 0, border, v2NS.y - border, v2NS.y };
			for (var row = 0; row < 4; row++)
				for (var col = 0; col < 4; col++)
					sVertex[row * 4 + col] = new Vector3(x[col], y[row]);

			if (!meshInited)
				PrepareMesh();
			Mesh mesh = cashedObject.mesh;
			mesh.vertices = sVertex;
			mesh.RecalculateBounds();
		}
	}
}
