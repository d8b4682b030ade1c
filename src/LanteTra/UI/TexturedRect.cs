/*
 * Builds a single quad mesh for a GUI element and textures it. SetSize writes the four corners
 * offset by the pivot. SetTexture maps a texture region onto the same four corner indices, turning
 * pixel rects into uv with the vertical axis flipped, and SetSprite adapts an AtlasSprite to it.
 * The static arrays are scratch buffers filled before each assignment to a mesh; Unity copies mesh
 * arrays on assignment, so instances keep separate data. An optional sprite animator advances
 * while the rect is visible, and TransparentTexturedRect fades in up to a fixed opacity.
 */
using LanteTra.UI.Animations;
using UnityEngine;

namespace LanteTra.UI
{
    public class TexturedRect : MeshRendererElement
    {
        /// <summary>
        /// Scratch buffers shared by all instances; they only hold data between filling and
        /// assignment to a mesh.
        /// </summary>
        private static Vector3[] sVertex = new Vector3[4];
        private static Vector3[] sNormals = new Vector3[4];
        private static Vector2[] sUV = new Vector2[4];
        private static int[] sTris = new int[6];

        static TexturedRect()
        {
            // Two triangles, 0-1-2 and 0-2-3, cover the quad, and every normal faces +z.
            sTris[0] = 0; sTris[1] = 1; sTris[2] = 2;
            sTris[3] = 0; sTris[4] = 2; sTris[5] = 3;

            sNormals[0] = Vector3.forward;
            sNormals[1] = Vector3.forward;
            sNormals[2] = Vector3.forward;
            sNormals[3] = Vector3.forward;
        }

        public TexturedRect()
        {
            _pivot = Vector2.zero;
            // The default constructor gets its own material from GetMaterial and starts with no
            // texture.
            cashedObject.meshRenderer.sharedMaterial = material = GetMaterial(shaderNormal);
            material.SetTexture("_MainTex", null);
            RenderMode_Reset();
        }

        public TexturedRect(Material sharedMaterial)
        {
            _pivot = Vector2.zero;
			cashedObject.meshRenderer.sharedMaterial = material = sharedMaterial;
            this.materialIsShared = true;
            RenderMode_Reset();
        }

        public override bool is3d
        {
            get
            {
                return _is3d;
            }
            set
            {
                _is3d = true;
                // The texture is read before the material or shader is switched and reassigned
                // afterwards, so it survives the change.
                var t = material.GetTexture("_MainTex");
                if(_isBillBoard) {
                    cashedObject.meshRenderer.sharedMaterial = material =  (Material)UnityEngine.Object.Instantiate( Resources.Load("material/gui/billboard") );
                    gameObject.layer = 0;
                } else {
                    material.shader = shaderNormal;
                    gameObject.layer = 1;
                }
                material.SetTexture("_MainTex", t);
            }
        }

        public bool isBillboard
        {
            get
            {
                return _isBillBoard;
            }
            set
            {
                _isBillBoard = true;
                this.is3d = true;
            }
        }

        public TexturedRect SetAsBillboard(bool target = true)
        {
            this.isBillboard = target;
            return this;
        }


        private Vector2 _pivot;
        public Vector2 pivot
        {
            get
            {
                return _pivot;
            }
            set
            {
                // The pivot is used when SetSize builds the corners, shifting them so the pivot
                // point sits at the local origin.
                _pivot = value;
                bNeedRebuild = true;
            }
        }
        public TexturedRect SetPivot(Vector2 np)
        {
            this.pivot = np;
            return this;
        }

        public Texture txr;

        private bool _isBillBoard;

        private float _angle;
        public float angle 
        {
            get 
            { 
                return _angle; 
            }
            set 
            {
                _angle = value;
                bNeedRebuild = true;
            }
        }
        public TexturedRect SetAngle(float angle)
        {
            this.angle = angle;
            return this;
        }

        private bool meshInited;
        /// <summary>
        /// Assigns vertices before triangles so every index has a vertex. Giving the mesh its full
        /// topology once lets later calls update only uv or vertices.
        /// </summary>
        private void PrepareMesh()
        {
            var mesh = cashedObject.mesh;
            mesh.vertices = sVertex;
            mesh.triangles = sTris;
            mesh.uv = sUV;
            mesh.normals = sNormals;
            meshInited = true;
        }

        public TexturedRect MakeDynamic()
        {
            cashedObject.mesh.MarkDynamic();
            return this;
        }

        protected bool _colored = false;
        protected UnityEngine.Color[] colors;
        /// <summary>
        /// Passing null turns mesh colors off. The first non-null array switches on multiply mode.
        /// Unity expects the array length to match the four vertices.
        /// </summary>
        public TexturedRect VertexPaint(UnityEngine.Color[] vertexColor)
        {
            if(vertexColor == null){
                Render_MeshColor(RMode_MeshColor.disabled);
                return this;
            }
            if(colors == null) Render_MeshColor(RMode_MeshColor.multiplay);
            colors = vertexColor;
            cashedObject.mesh.colors = vertexColor;
            return this;
        }


        public TexturedRect SetSprite(
            AtlasSprite sprite, 
            SpriteSetMode mode = SpriteSetMode.textureAndSize, 
            int clumpH = 0, 
            int clumpV = 0)
        {
            // The sprite is a copy, so trimming its uv here does not change the caller's value.
            // clumpH trims that many pixels from each side, converted via texture width: 2 pixels
            // on a 256-wide texture is 2 / 256 ≈ 0.0078 in uv per side.
            if(mode == SpriteSetMode.texture || mode == SpriteSetMode.textureAndSize) 
            {
                if(clumpH != 0){
                    var i = clumpH / (float)sprite.texture.width;
                    sprite.uv.left += i;
                    sprite.uv.right -= i;
                }
                SetTexture(sprite.texture, sprite.uv);
            }

            if(mode == SpriteSetMode.textureAndSize){
                this.width = sprite.width;
                this.height = sprite.height;
            }
            return this;
        }

        public TexturedRect SetTexture(Texture pTex)
        {
            // Covers the whole texture, from pixel (0,0) to (width,height).
            return SetTexture( pTex, new Vector2(0, 0), new Vector2( pTex.width, pTex.height ), SUnit.pixel );
        }

        public TexturedRect SetTexture(Texture pTex, StyleRect rect)
        {
            // The rect's left and top form the first corner and its right and bottom the second,
            // in the rect's own unit.
            return SetTexture( pTex, new Vector2(rect.left, rect.top), new Vector2( rect.right, rect.bottom ), rect.unitType );
        }

        public TexturedRect SetTexture(AsyncTexture pTex, StyleRect rect)
        {
            // Returns at once; the texture is applied whenever the async texture invokes the
            // callback.
            pTex.Using((t) => {
                SetTexture(t, rect);
            });   
            return this;
        }

        public TexturedRect SetTexture(Texture pTex, Vector2 v2P0, Vector2 v2P1, SUnit unit)
        {
            if (removed) Debug.LogWarning("Set Texture to removed TextureRect");
            // A null texture keeps the material's current one. With pixel units and no texture at
            // all, the method returns unchanged because the conversion needs the texture size.
            if (pTex != null) material.SetTexture( "_MainTex", pTex );
            else
            {
                pTex = material.GetTexture("_MainTex") as Texture2D;
                if (pTex == null && unit == SUnit.pixel) return this;
            }

            txr = pTex;
            switch (unit)
            {
                case SUnit.pixel:
                    // Pixel rows count from the top and uv from the bottom, hence the flip. On a
                    // 256×256 texture, pixels (0,0)-(64,64) become uv (0,1)-(0.25,0.75).
                    v2P0.x /= pTex.width;
                    v2P0.y = (pTex.height - v2P0.y) / pTex.height;
                    v2P1.x /= pTex.width;
                    v2P1.y = (pTex.height - v2P1.y) / pTex.height;

					// Corner order is left-top, right-top, right-bottom, left-bottom, using the
					// same indices as the vertices written in SetSize.
					sUV[0] = v2P0;
					sUV[1] = new Vector2(v2P1.x, v2P0.y);
					sUV[2] = v2P1;
					sUV[3] = new Vector2(v2P0.x, v2P1.y);

                    break;
                case SUnit.uv:
					sUV[0] = v2P0;
					sUV[1] = new Vector2(v2P1.x, v2P0.y);
					sUV[2] = v2P1;
					sUV[3] = new Vector2(v2P0.x, v2P1.y);
                    break;
                default:
                    // Any other unit logs a warning and leaves the mesh uv unchanged.
                    Console.Warrning("invalid texture coordinat type for gui #" + iUID);
                    return this;
            }

            if (!this.meshInited) this.PrepareMesh();

            this.cashedObject.mesh.uv = sUV;

            return this;
        }

        private SpriteAnimator _spriteAnimator;
        public SpriteAnimator spriteAnimator { get { return _spriteAnimator; } }
        private int meshIndex = 0;
        public SpriteAnimator PrepareAnimator()
        {
            // Only one animator can exist per rect; a second call throws.
            if (_spriteAnimator != null) throw new System.Exception("Spote animator already exists");
            _spriteAnimator = new SpriteAnimator(this);
            return _spriteAnimator;
        }
        public TexturedRect PrepareAnimator(out SpriteAnimator target)
        {
            target = PrepareAnimator();
            return this;
        }

        public override void Update()
        {
            base.Update();
            // The animator is advanced only while the element is really visible.
            if (_spriteAnimator != null && this.realVisible) _spriteAnimator.Update();
        }

        public override Element SetSize(Vector2 v2NS)
        {
            // Removed elements and unchanged sizes are skipped, so the mesh is rebuilt only when
            // the size differs.
            if (removed) return this;
            if (v2NS == v2Size) return this;
            base.SetSize(v2NS);

            // Corners are built relative to the pivot. Size (100,50) with pivot (50,25) gives
            // (-50,-25), (50,-25), (50,25), (-50,25). Copying them into sVertex sets z to 0.
            sUV[0] = -_pivot;
            sUV[1] = new Vector2(v2NS.x - _pivot.x, -_pivot.y);
            sUV[2] = v2NS - _pivot;
            sUV[3] = new Vector2(-_pivot.x, v2NS.y - _pivot.y);

			for(var i = 0; i < 4; i ++)
			{
				sVertex[i] = sUV[i];
			}

            if(!this.meshInited) this.PrepareMesh();

            var mesh = cashedObject.mesh;
            mesh.vertices = sVertex;
            mesh.RecalculateBounds();
            return this;
        }

        /// <summary>
        /// Overrides the base version so that it only stores worldPosition.
        /// </summary>
        public override Element SetWorldPosition(Vector3 npos)
        {
            worldPosition = npos;
            return this;
        }
    }

    public class TransparentTexturedRect : TexturedRect
    {
        /// <summary>
        /// Target alpha that FadeIn animates towards.
        /// </summary>
        float baseOpacity;
        public TransparentTexturedRect(float opacity) : base()
        {
            baseOpacity = opacity;
        }

        public override Element FadeIn(float delay, System.Action cb = null)
        {
            Show();
            // Multiplying by (1,1,1,0) keeps the color and zeroes its alpha. With a baseOpacity of
            // 0.6 and a color of (1,0.5,0,1), the fade runs from (1,0.5,0,0) to (1,0.5,0,0.6).
            var startColor = color * new UnityEngine.Color(1, 1, 1, 0);
            var endColor = startColor;
            endColor.a = baseOpacity;
            Animate(delay, cb,
                new Animations.Color(startColor, endColor)
            );
            return this;
        }
    }
}
