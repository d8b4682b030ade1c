/*
 * Loads bitmap fonts from a texture atlas and a line-based text descriptor into a glyph table
 * indexed by character code. Named fonts and one default font are kept in static storage.
 * AddPixelCorrectFont parses a descriptor into a new Font and registers it, and Get looks a font
 * up, falling back to the default. SetTextMesh first counts drawable glyphs to size the mesh
 * arrays. It then lays out one quad per glyph while reading inline style tags, wrapping words and
 * aligning lines, and finally uploads the arrays. The inline style stack and the pool of ten embed
 * records are static, so every layout call clears and reuses them.
 */
using LanteTra.Develop;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace LanteTra.UI
{
    /// <summary>
    /// Модуль обеспечивает поддержку работы со шрифтами
    /// </summary>
    public class Font
    {
        /// <summary>
        /// Indexed directly by character code. Codes the descriptor did not define stay null, and
        /// layout neither counts nor draws those characters.
        /// </summary>
        public FontGlyph[] glyphs;
        public Dictionary<int, int> kerningDict;


        public FontRenderMode renderMode;

        private static Font defaultFont;
        /// <summary>
        /// Fonts registered by name. UnloadAllFonts clears this but leaves defaultFont in place.
        /// </summary>
        static Dictionary<string, Font> fontsBase = new Dictionary<string, Font>(10);
		
        /// <summary>
        /// Ten embed records shared by every SetTextMesh call. The static constructor fills all of
        /// them, so no entry is ever null.
        /// </summary>
        static TextEmbed[] embeds = new TextEmbed[10];
        /// <summary>
        /// Holds the style that was in force before each opening tag, so a closing tag can restore
        /// it. It is cleared at the start of every layout.
        /// </summary>
        static System.Collections.Stack textParamsStak = new System.Collections.Stack(10);
        static Dictionary<string, int> fontReadSpecSymb;
        static Dictionary<string, int> fontParseSymb;

        static Font()
        {
			for (int i = 0; i < embeds.Length; i++)
			{
				embeds[i] = new TextEmbed();
			}
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public Font()
        {
            fontParams = new FontParams(0);
            // Face parameters start from defaults. The descriptor's info and common lines then
            // overwrite size, base line and line height.
            fontFaceParams = FontFaceParams.GetDef();
        }

        /// <summary>
        /// Получить шрифт
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static Font Get(string name = null)
        {
            // With no name the default font is returned, and this throws if no default has been
            // set.
            if (name == null)
            {
                if (defaultFont == null)
                {
                    throw new Exception("no default font");
                }
                return defaultFont;
            }
			
			if (fontsBase.ContainsKey(name))
			{
				return fontsBase[name];
			}
			
			// An unknown name is logged and falls back to the default font, so a misspelt name
			// still renders text, just in the default face.
			Debug.LogWarning("Font '" + name + "' not found");
			
			if (defaultFont == null)
			{
				throw new Exception("no default font");
			}

			return defaultFont;
		}

        /// <summary>
        /// Получить размер шрифта
        /// </summary>
        public float size
        {
            // After parsing this is the descriptor's size divided by its base value, a ratio
            // rather than pixels. For example, size 36 with base 32 gives 1.125.
            get { return fontFaceParams.baseSize; }
        }

        /// <summary>
        /// Получить высоту строки шрифта
        /// </summary>
        public float sizeBase
        {
            // This is the raw base value in descriptor units; it is not rescaled during parsing.
            get { return fontFaceParams.baseLine; }
        }

        public static void Initialization()
        {

        }

        /// <summary>
        /// Очистить шрифтовую память
        /// </summary>
        public static void UnloadAllFonts()
        {
            // Only named fonts are dropped. defaultFont keeps its reference, so Get() without a
            // name still succeeds.
            fontsBase.Clear();
        }

        #region AS3
        #region font

        /// <summary>
        /// Парсинг и добавление шрифта из дескриптора
        /// </summary>
        /// <param name="name">Имя для регистрации</param>
        /// <param name="desTexture">Текстура атласа</param>
        /// <param name="mapping">Карта шрифта</param>
        /// <param name="renderMode">Режим отрисовки</param>
        public static void AddPixelCorrectFont(string name, Texture desTexture, string mapping, FontRenderMode renderMode)
        {
            // Parsing runs before registration, so a descriptor that throws while parsing
            // registers nothing. A null name makes the font the new default. A name that is
            // already registered makes Dictionary.Add throw.
            Font newFont = new Font();
            newFont.renderMode = renderMode;
            newFont.ParsePizelCorrectFontData(desTexture, mapping);

            if (name != null)
                fontsBase.Add(name, newFont);
            else
                defaultFont = newFont;
        }

        public static void SetDefault(Font font)
        {
            defaultFont = font;
        }

        
        


        public Texture2D fontTexture;
        private bool pixelCorrect = false;



        /// <summary>
        /// Each descriptor line's first whitespace-separated token selects its kind, and the
        /// remaining tokens are key=value pairs. Sizes and offsets are divided by the base value
        /// (ratioCS), so glyph geometry is expressed in multiples of the base line. Atlas positions
        /// are divided by the texture width and height to give UVs.
        /// </summary>
        void ParsePizelCorrectFontData(Texture desTexture, string mapping, bool pixelCorrect = false)
        {
            this.pixelCorrect = pixelCorrect;
            // One slot per character code from 0 to 65534.
            glyphs = new FontGlyph[ushort.MaxValue];
            // ratioCS stays 1 until the common line's base key is read. Char lines that come
            // before it keep unscaled sizes.
            float ratioCS = 1f;
            float ratioCW = 1f / desTexture.width;
            float ratioCH = 1f / desTexture.height;
            FontGlyph glyphG;
            var tokensA = mapping.Split('\n');

            for (int i = 0; i < tokensA.Length; i++)
            {
                // An empty separator array splits on whitespace. Repeated spaces therefore produce
                // empty tokens, which the '=' test below skips.
                string[] tokensB = tokensA[i].Split(new char[] { });
                switch (tokensB[0])
                {
                    case "info":
                        for (int j = 1; j < tokensB.Length; j++)
                        {
                            if (tokensB[j].IndexOf('=') != -1)
                            {
                                string[] tokenDev = tokensB[j].Split('=');
                                switch (tokenDev[0])
                                {
                                    // Only size is taken from the info line; every other key there
                                    // is ignored.
                                    case "size":
                                        fontFaceParams.baseSize = float.Parse(tokenDev[1]);
                                        break;
                                }

                            }

                        }
                        break;
                    case "common":
                        for (int j = 1; j < tokensB.Length; j++)
                        {
                            if (tokensB[j].IndexOf('=') != -1)
                            {
                                string[] tokenDev = tokensB[j].Split('=');
                                switch (tokenDev[0])
                                {
                                    // Besides setting the ratio, this rescales values read
                                    // earlier: baseSize from the info line, and lineHeight if it
                                    // appeared before base on this line.
                                    case "base":
                                        fontFaceParams.baseLine = float.Parse(tokenDev[1]);
                                        ratioCS = 1f / fontFaceParams.baseLine;
                                        fontFaceParams.baseLineHeight *= ratioCS;
                                        fontFaceParams.baseSize *= ratioCS;
                                        break;
                                    // If base came first, ratioCS already holds 1/base. Otherwise
                                    // it is 1 here and the base case rescales afterwards. Either
                                    // key order gives the same result, for example base 32 and
                                    // lineHeight 40 give baseLineHeight 1.25.
                                    case "lineHeight":
                                        fontFaceParams.baseLineHeight = float.Parse(tokenDev[1]) * ratioCS;
                                        break;
                                }
                            }
                        }
                        break;
                    case "page":
                        break;
                    case "chars":
                        break;
                    case "char":
                        char ch = ' ';
                        glyphG = null;
                        for (int j = 1; j < tokensB.Length; j++)
                        {
                            if (tokensB[j].IndexOf('=') != -1)
                            {
                                string[] tokenDev = tokensB[j].Split('=');
                                switch (tokenDev[0])
                                {
                                    // id must come first on a char line, because the other keys
                                    // write into glyphG, which stays null until id creates it.
                                    case "id":
                                        ch = (char)int.Parse(tokenDev[1]);
                                        glyphG = new FontGlyph((int)ch);
                                        
                                        break;
                                    case "x":
                                        glyphG.uvPosition.x = float.Parse(tokenDev[1]) * ratioCW;
                                        break;
                                    case "y":
                                        // v = 1 - y/height, so a y counted from the texture's top
                                        // becomes a v counted from its bottom. For example, y 64
                                        // on a 256-high atlas gives 0.75, the glyph's top edge in
                                        // UV space.
                                        glyphG.uvPosition.y = 1 - float.Parse(tokenDev[1]) * ratioCH;
                                        break;
                                    case "width":
                                        // Width feeds both the UV width, as a fraction of the
                                        // texture, and the quad width, as a fraction of the base.
                                        // For example, width 16 on a 256-wide atlas with base 32
                                        // gives uvSize.x 0.0625 and planeSize.x 0.5.
                                        glyphG.uvSize.x = float.Parse(tokenDev[1]) * ratioCW;
                                        glyphG.planeSize.x = float.Parse(tokenDev[1]) * ratioCS;
                                        break;
                                    case "height":
                                        glyphG.uvSize.y = float.Parse(tokenDev[1]) * ratioCH;
                                        glyphG.planeSize.y = float.Parse(tokenDev[1]) * ratioCS;
                                        break;
                                    case "xoffset":
                                        glyphG.planeOffset.x = float.Parse(tokenDev[1]) * ratioCS;
                                        break;
                                    case "yoffset":
                                        glyphG.planeOffset.y = float.Parse(tokenDev[1]) * ratioCS;
                                        break;
                                    case "xadvance":
                                        glyphG.addX = float.Parse(tokenDev[1]) * ratioCS;
                                        break;

                                }
                            }
                        }
                        // A later char line with the same id replaces the earlier glyph.
                        glyphs[(int)ch] = glyphG;
                        break;

                    // Kerning lines are read past without effect.
                    case "kerning":
                        break;
                    case "kernings":
                        break;
                    default:
                        // Blank lines give an empty first token and pass silently; any other
                        // unrecognised kind is logged.
                        if (!string.IsNullOrEmpty(tokensB[0]))
                            Debug.Log("Unknown token " + tokensB[0]);
                        break;
                }
            }
            // This is null when desTexture is not a Texture2D, but the UVs above were already
            // computed from its size either way.
            fontTexture = desTexture as Texture2D;
        }

        #endregion
        #endregion


        #region UI

        /// <summary>
        /// Parameters
        /// </summary>
        FontParams fontParams;
        FontFaceParams fontFaceParams;
        public int glyphsCount = 0;


  

        #endregion

        /// <summary>
        /// Lays text out into textMesh and writes par.calculatedSize, plus par.charPosition when
        /// requested. An opening tag is "&lt;*" followed by a body up to '&gt;'. The body holds
        /// commands, each a letter, one skipped character and a value ending in ';'. "&lt;/" plus
        /// one more character closes the innermost block.
        /// </summary>
        public void SetTextMesh(string text, ref TextParam par, TextMesh textMesh, GUI guiController)
        {


            // Without glyph data the mesh is left untouched.
            if (glyphs == null) return;
            int vertexCount = 0;


            int tlgt = text.Length;
            float ffg;

            float charSize = par.charSize.value;
            if (par.charSize.type == SUnit.screenHeight)
                charSize *= guiController.screenHeight;




            // This counting pass must skip exactly what the layout pass skips, because vertexCount
            // sizes the arrays the layout pass writes into. Whitespace and tags produce no quad.
            for (int k = 0; k < tlgt; k++)
            {
                if (text[k] == '\n' || text[k] == '\r' || text[k] == ' ' || text[k] == '\t') continue;
                if (text[k] == '<' && k < tlgt - 1)
                {
                    if (text[k + 1] == '*')
                    {
                        // Advances to the closing '>', or stops at the last character if there is
                        // none.
                        while (text[k] != '>')
                            if (k < tlgt - 1) k++;
                            else break;
                        continue;
                    }
                    else if (text[k + 1] == '/')
                    {
                        // A closing tag is three characters long: this skips '<' and '/', and the
                        // loop's k++ skips the third.
                        k += 2;
                        continue;
                    }
                }

                if (glyphs[text[k]] != null)
                    vertexCount++;
            }


            Vector3[] newMeshVert = textMesh.vert; ;
            Vector2[] newMeshUv = textMesh.uv; ;
            Vector3[] newMeshNor = textMesh.normal; ;
            Color[] newMeshCols = textMesh.cols; ;
            int[] newMeshTris = textMesh.tris; ;

            // The arrays are reused when the quad count matches the previous call. Otherwise they
            // are reallocated with four vertices and six triangle indices per quad.
            if (textMesh.charCount != vertexCount)
            {
                newMeshVert = textMesh.vert = new Vector3[vertexCount * 4];
                newMeshUv = textMesh.uv = new Vector2[vertexCount * 4];
                newMeshNor = textMesh.normal = new Vector3[vertexCount * 4];
                newMeshCols = textMesh.cols = new Color[vertexCount * 4];
                newMeshTris = textMesh.tris = new int[vertexCount * 6];
                textMesh.charCount = vertexCount;
            }
            bool pixelSnap = par.pixelSnap;

            TextParam itemParam = par;

            
            float xPx = 0f;
            float yPx = 0f;
            

            // Character size comes from _charSize and is multiplied by the screen height in
            // screenHeight units. For example, 0.05 on a 720-pixel screen gives 36.
            charSize = itemParam._charSize.value;
            
            if(itemParam._charSize.type == SUnit.screenHeight)
                charSize *= guiController.screenHeight;

            float baseSize = size;
			// ffg is the line advance: base ratio times lineHeight times character size. For
			// example, 1.125 × 1 × 32 gives 36.
			ffg = baseSize * itemParam.lineHeight * charSize;

            // pixelCorrect forces snapping. Snapping rounds the pen y and rounds the line advance
            // up, so lines land on whole pixels.
            if (pixelCorrect)
                pixelSnap = true;
            if (pixelSnap)
            {
                yPx = Mathf.Round(yPx);
                ffg = Mathf.Ceil(ffg);
            }

			textParamsStak.Clear();



            // This guarantees at least tlgt+10 entries, growing to tlgt+50. Only glyphs, spaces,
            // tabs and newlines write their index, so entries for tag characters keep whatever
            // they held before.
            if (par.generatePositionMap)
            {
                if (par.charPosition == null)
                    par.charPosition = new Vector2[tlgt + 50];
                else if (par.charPosition.Length < tlgt + 10)
                    Array.Resize(ref par.charPosition, tlgt + 50);
                else if (par.charPosition.Length < tlgt / 2)
                    Array.Resize(ref par.charPosition, tlgt / 2 + 50);
            }
            // i is the next quad index, i2 the quad count on the current line and ill the quad
            // count in the current word. wordStartK is the text index where that word began, and
            // blockSize is the pen x at which it starts.
            int i = 0;
            int i2 = 0;
            int ill = 0;
            int wordStartK = 0;
            float blockSize = 0;
            float extraSpace = 0f;
            Vector3 _3;


            // embedIndex is the first embed on the current line, or -1 when none is pending. Line
            // alignment shifts embeds from this index onward along with the line's quads.
            int embedIndex = -1;
            int embedsCount = 0;

            for (int k = 0; k < tlgt; k++)
            {
                
                char ch = text[k];

                if (text[k] == '<' && k < tlgt - 1)
                {
                    if (text[k + 1] == '*')
                    {
                        // The tag body starts just after "<*".
                        int embedStarted = k + 2;


                        while (text[k] != '>')
                            if (k < tlgt - 1) k++;
                            else break;

                        // An empty body such as "<*>" pushes no style.
                        if (k != embedStarted)
                        {

                            // Commands edit itemNewParam, which starts from the current style.
                            TextParam itemNewParam = itemParam;

                            string ts = text.Substring(embedStarted, k - embedStarted);
                            int cnt = ts.Length;
                            for (int j = 0; j < cnt; j++)
                            {
                                try
                                {
                                    if (ts[j] == 'c')
                                    {

                                        // lh is the value's length, from j+2 up to the next ';'.
                                        // For example, with body "c:F80;" and j 0, ';' is at 5, so
                                        // lh is 3 and the value is "F80". j += lh+2 lands on ';',
                                        // and the loop's j++ steps past it.
                                        int lh = ts.IndexOf(';', j + 2) - j - 2;
                                        int hex = Convert.ToInt32(ts.Substring(j + 2, lh), 16);

                                        // Three hex digits give one channel each, divided by 16.
                                        // "F80" becomes (0.9375, 0.5, 0).
                                        itemNewParam.textColor = new Color((hex >> 8) / 16f, ((hex >> 4) & 0xF) / 16f, (hex & 0xF) / 16f);
                                        j += lh + 2;
                                        continue;
                                    }
                                    if (ts[j] == 'a')
                                    {
                                        int lh = ts.IndexOf(';', j + 2) - j - 2;
                                        int hex = Convert.ToInt32(ts.Substring(j + 2, lh), 16);

                                        // The second colour is used for the lower edge of vertical
                                        // gradients.
                                        itemNewParam.textColor2 = new Color((hex >> 8) / 16f, ((hex >> 4) & 0xF) / 16f, (hex & 0xF) / 16f);
                                        j += lh + 2;
                                        continue;
                                    }
                                    if (ts[j] == 'h')
                                    {
                                        int lh = ts.IndexOf(';', j + 2) - j - 2;
                                        // 'h' replaces the size value with a decimal integer and
                                        // keeps its unit.
                                        int size = Convert.ToInt32(ts.Substring(j + 2, lh = ts.IndexOf(';', j + 2) - j - 2), 10);
                                        itemNewParam._charSize.value = size;
                                        j += lh + 2;
                                        continue;
                                    }
                                    if (ts[j] == 's')
                                    {
                                        int lh = ts.IndexOf(';', j + 2) - j - 2;
                                        float size = float.Parse(ts.Substring(j + 2, lh = ts.IndexOf(';', j + 2) - j - 2), System.Globalization.CultureInfo.InvariantCulture);


                                        // 's' multiplies the current size by an invariant-culture
                                        // float. For example, 32 with "s:1.5;" gives 48.
                                        itemNewParam._charSize.value *= size;
                                        j += lh + 2;
                                        continue;
                                    }
                                    if (ts[j] == 'o')
                                    {
                                        int lh = ts.IndexOf(';', j + 2) - j - 2;
                                        float lineOffset = float.Parse(ts.Substring(j + 2, lh = ts.IndexOf(';', j + 2) - j - 2), System.Globalization.CultureInfo.InvariantCulture);

                                        // lineOffset moves glyph y by lineHeight × lineOffset
                                        // during layout, also multiplied by charSize when not
                                        // snapping.
                                        itemNewParam.lineOffset = lineOffset;
                                        j += lh + 2;
                                        continue;
                                    }
                                    if (ts[j] == 'e')
                                    {

                                        // An embed records the current pen position and hands the
                                        // record to textMesh.embedProcess, which is expected to
                                        // set its width. The pen then advances past it.
                                        if (embedIndex == -1)
                                            embedIndex = embedsCount;
                                        // The pool holds ten records. An eleventh embed in one
                                        // call fails here, and the catch below logs it.
                                        TextEmbed te = embeds[embedsCount];
                                        embedsCount++;
                                        int lh = ts.IndexOf(';', j + 2) - j - 2;
                                        te.position = new Vector2(xPx, yPx);
                                        
                                        if (textMesh.embedProcess == null)
                                            throw new Exception("On Icon Drow undefined");

                                        te.name = ts.Substring(j + 2, lh = ts.IndexOf(';', j + 2) - j - 2);
                                        textMesh.embedProcess(te);

                                        var emw = te.width;

                                        // Pixel widths are added directly. screenHeight widths are
                                        // scaled by GUI.active's screen height, and other unit
                                        // types leave the pen where it is.
                                        if (emw.type == SUnit.pixel) xPx += emw.value;
                                        if (emw.type == SUnit.screenHeight) xPx += emw.value *
                                                                                         GUI.active.screenHeight;
                                        j += lh + 2;
                                        continue;
                                    }
                                }
                                catch (Exception e2)
                                {
                                    // A malformed command is logged, and parsing continues at the
                                    // next character of the body.
                                    Console.Warrning("Ошибка парсинга " + ts + "  " + e2, e2);
                                }
                            }

                            // The previous style is saved for the closing tag, and charSize and
                            // ffg are recomputed so that the following glyphs use the new style.
                            textParamsStak.Push(itemParam);
                            itemParam = itemNewParam;

                            charSize = itemParam.charSize.value;
                            if(itemParam._charSize.type == SUnit.screenHeight)
                                charSize *= guiController.screenHeight;

                            ffg = baseSize * itemParam.lineHeight * charSize;
                            if (pixelSnap)
                            {
                                yPx = Mathf.Round(yPx);
                                ffg = Mathf.Ceil(ffg);
                            }
                        }

                        continue;
                    }
                    else if (text[k + 1] == '/')
                    {
                        k += 2;
                        // With more than one saved style the latest is popped. Otherwise the style
                        // resets to par, and a single saved entry stays on the stack.
                        if (textParamsStak.Count > 1)
                        {
                            itemParam = (TextParam)textParamsStak.Pop();
                        }
                        else
                        {
                            itemParam = par;
                        }
                        charSize = itemParam._charSize.value;
                        
                        if(itemParam._charSize.type == SUnit.screenHeight)
                            charSize *= guiController.screenHeight;
                        ffg = baseSize*itemParam.lineHeight*charSize;

                        if (pixelSnap)
                        {
                            yPx =  Mathf.Round(yPx);
                            ffg = Mathf.Ceil(ffg);
                        }
                        continue;
                    }
                }

                //--------------------------------------------------
                if (text[k] == '\n')
                {
                    if (itemParam.align == TextAlign.center || itemParam.align == TextAlign.right)
                    {
                        if (i2 != 0)
                        {
                            _3 = new Vector3((itemParam.areaSize.x - xPx) * (itemParam.align == TextAlign.center ? 0.5f : 1f), 0, 0f);
                            if (pixelSnap)
                            {

                                _3[0] = Mathf.RoundToInt(_3[0]);
                                _3[1] = Mathf.RoundToInt(_3[1]);
                                _3[2] = Mathf.RoundToInt(_3[2]);
                            }

                            for (var o = i - i2; o < i; o++)
                            {
                                newMeshVert[o*4] += _3;
                                newMeshVert[o*4 + 1] += _3;
                                newMeshVert[o*4 + 2] += _3;
                                newMeshVert[o*4 + 3] += _3;
                            }
                            if (embedIndex != -1)
                            {
                                Vector2 add = new Vector2(_3.x, _3.y);
                                for (int r = embedIndex; r < embedsCount; r++)
                                    embeds[r].position += add;
                                embedIndex = -1;
                            }
                        }
                    }

                    // A new line resets the line and word counters, returns the pen to x 0 and
                    // moves it down by ffg.
                    ill = 0;
                    xPx = 0;
                    i2 = 0;


                    yPx += ffg;
                    if (pixelSnap)
                        yPx = Mathf.Round(yPx);


                    if (par.generatePositionMap)
                        par.charPosition[k] = new Vector3(xPx, yPx, 0);
                }

                else if (text[k] == '\r')
                {
                }
                else if (text[k] == ' ' || text[k] == '\t')
                {
                    // A space or tab ends the current word. The pen advances by that character's
                    // glyph advance if the font has one, and blockSize then marks where the next
                    // word will start.
                    ill = 0;
                    if (glyphs[(int) ch] != null)
                        xPx += (glyphs[(int) ch].addX)*charSize + extraSpace;

                    blockSize = xPx;
                    if (par.generatePositionMap)
                        par.charPosition[k] = new Vector3(xPx, yPx, 0);
                }

                else if (glyphs[(int) ch] != null)
                {

                    // The first glyph of a word records the word's pen x and text index, which are
                    // used if the word has to wrap.
                    if (ill == 0)
                    {
                        blockSize = xPx;
                        wordStartK = k;
                    }
                    ill++;
                    i2++;

                    Vector2 pos = glyphs[(int) ch].planeOffset*charSize;

                    try
                    {
                        if (pixelSnap)
                        {
                            pos[0] = Mathf.Round(pos[0]);
                            pos[1] = Mathf.Round(pos[1]);
                            float xp = Mathf.Round(xPx);
                            float yp = Mathf.Round(yPx + itemParam.lineHeight * itemParam.lineOffset);
                            // The quad corners are 0 at (x, y+h), 1 at (x, y), 2 at (x+w, y) and 3
                            // at (x+w, y+h), where y is pen y plus line offset plus glyph offset.
                            // For example, charSize 32 with planeSize (0.5, 0.75) gives a 16×24
                            // quad.
                            newMeshVert[i*4] = new Vector3(xp + pos.x,
                                yp + pos.y + glyphs[(int) ch].planeSize.y*charSize, 0);
                            newMeshVert[i*4 + 1] = new Vector3(xp + pos.x, yp + pos.y, 0);
                            newMeshVert[i*4 + 2] = new Vector3(xp + pos.x + glyphs[(int) ch].planeSize.x*charSize,
                                yp + pos.y, 0);
                            newMeshVert[i*4 + 3] = new Vector3(xp + pos.x + glyphs[(int) ch].planeSize.x*charSize,
                                yp + pos.y + glyphs[(int) ch].planeSize.y*charSize, 0);


                        }
                        else
                        {
                            var yp = yPx + itemParam.lineHeight * itemParam.lineOffset*charSize;
                            newMeshVert[i*4] = new Vector3(xPx + pos.x, yp + pos.y
                                                                        + glyphs[(int) ch].planeSize.y*charSize, 0);
                            newMeshVert[i*4 + 1] = new Vector3(xPx + pos.x, yp + pos.y, 0);
                            newMeshVert[i*4 + 2] = new Vector3(xPx + pos.x + glyphs[(int) ch].planeSize.x*charSize,
                                yp + pos.y, 0);
                            newMeshVert[i*4 + 3] = new Vector3(xPx + pos.x + glyphs[(int) ch].planeSize.x*charSize,
                                yp + pos.y + glyphs[(int) ch].planeSize.y*charSize, 0);
                        }
                        // With none, vertex colours keep their previous values, which are zero in
                        // freshly allocated arrays. Gradient filling gives vertices 1 and 2
                        // textColor and vertices 0 and 3 textColor2.
                        switch (itemParam.colorFilling)
                        {
                            case FontColorFilling.none:
                                break;
                            case FontColorFilling.solid:
                                newMeshCols[i*4] = itemParam.textColor;
                                newMeshCols[i*4 + 1] = itemParam.textColor;
                                newMeshCols[i*4 + 2] = itemParam.textColor;
                                newMeshCols[i*4 + 3] = itemParam.textColor;
                                break;
                            case FontColorFilling.verticalGradient:
                                newMeshCols[i*4 + 1] = itemParam.textColor;
                                newMeshCols[i*4 + 2] = itemParam.textColor;
                                newMeshCols[i*4] = itemParam.textColor2;
                                newMeshCols[i*4 + 3] = itemParam.textColor2;
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("font exp " + i + "  " + (newMeshVert.Length/4) + " " + e.Message);
                        break;
                    }
                    // UV corners pair with the vertex corners: vertices 0 and 3 get v =
                    // uvPosition.y - uvSize.y, and vertices 1 and 2 get uvPosition.y.
                    newMeshUv[i*4] = new Vector2(glyphs[(int) ch].uvPosition.x,
                        (glyphs[(int) ch].uvPosition.y - glyphs[(int) ch].uvSize.y));
                    newMeshUv[i*4 + 1] = new Vector2(glyphs[(int) ch].uvPosition.x, glyphs[(int) ch].uvPosition.y);
                    newMeshUv[i*4 + 2] = new Vector2(glyphs[(int) ch].uvPosition.x + glyphs[(int) ch].uvSize.x,
                        glyphs[(int) ch].uvPosition.y);
                    newMeshUv[i*4 + 3] = new Vector2(glyphs[(int) ch].uvPosition.x + glyphs[(int) ch].uvSize.x,
                        (glyphs[(int) ch].uvPosition.y - glyphs[(int) ch].uvSize.y));


                    newMeshNor[i*4] = newMeshNor[i*4 + 1] = newMeshNor[i*4 + 2] = newMeshNor[i*4 + 3] = Vector3.back;


                    // Two triangles per quad, (0,1,2) and (0,2,3).
                    newMeshTris[i*6] = i*4;
                    newMeshTris[i*6 + 1] = i*4 + 1;
                    newMeshTris[i*6 + 2] = i*4 + 2;
                    newMeshTris[i*6 + 3] = i*4;
                    newMeshTris[i*6 + 4] = i*4 + 2;
                    newMeshTris[i*6 + 5] = i*4 + 3;

                    i++;

                    extraSpace = 0f;
                    // extraSpace is zero at this point, so the pen advances by exactly the glyph
                    // advance times charSize.
                    xPx += (glyphs[(int) ch].addX)*charSize - extraSpace;
                    if (par.generatePositionMap)
                        par.charPosition[k] = new Vector3(xPx, yPx, 0);

                    //------------------------------------------------------
                    if (xPx > itemParam.areaSize.x && blockSize != 0f && itemParam.multyline)
                    {
                        // The word's quads move left by its start x and down one line. For
                        // example, with area 100, a word starting at 80 that reaches 105 moves
                        // left 80, and the pen carries on at 25.
                        _3 = new Vector3(-blockSize, ffg, 0);

                        if (pixelSnap)
                        {
                            _3[0] = Mathf.RoundToInt(_3[0]);
                            _3[1] = Mathf.RoundToInt(_3[1]);
                            _3[2] = Mathf.RoundToInt(_3[2]);
                        }

                        for (var o = i - (ill); o < i; o++)
                        {
                            newMeshVert[o*4] += _3;
                            newMeshVert[o*4 + 1] += _3;
                            newMeshVert[o*4 + 2] += _3;
                            newMeshVert[o*4 + 3] += _3;
                        }

                        if (par.generatePositionMap)
                        {
                            // Recorded positions of the word's characters, from wordStartK through
                            // k, move with the word.
                            for (var t = wordStartK; t <= k; t++)
                            {
                                par.charPosition[t].x += _3.x;
                                par.charPosition[t].y += _3.y;
                            }
                        }

                        xPx -= blockSize;
                        yPx += ffg;
                        if (pixelSnap)
                            yPx = Mathf.Round(yPx);

                        if (itemParam.align == TextAlign.center || itemParam.align == TextAlign.right)
                        {
                            if (i2 != 0)
                            {
                                // The line just closed, meaning the quads before the moved word,
                                // is aligned using blockSize as its width, which includes any
                                // trailing space advance. i2 then becomes ill, because the wrapped
                                // word now opens the new line.
                                _3 = new Vector3((itemParam.areaSize.x - blockSize) 
                                                 * (itemParam.align == TextAlign.center ? 0.5f : 1f), 0, 0f);
                                if (pixelSnap)
                                {
                                    _3.x = Mathf.RoundToInt(_3.x);
                                    _3.y = Mathf.RoundToInt(_3.y);
                                    _3.z = Mathf.RoundToInt(_3.z);
                                }

                                for (var o = i - i2; o < i - (ill); o++)
                                {
                                    newMeshVert[o*4] += _3;
                                    newMeshVert[o*4 + 1] += _3;
                                    newMeshVert[o*4 + 2] += _3;
                                    newMeshVert[o*4 + 3] += _3;
                                }
                                i2 = ill;
                                if (embedIndex != -1)
                                {
                                    Vector2 add = new Vector2(_3.x, _3.y);
                                    for (int r = embedIndex; r < embedsCount; r++)
                                        embeds[r].position += add;
                                    embedIndex = -1;
                                }
                            }
                        }

                        // Zeroing blockSize stops the same word from wrapping again as it keeps
                        // growing.
                        blockSize = 0;

                    }
                    //------------------------------------------------------
                }

                // Stops after 15000 quads, which is 60000 vertices.
                if (i > 15000)
                    break;
            }

            //End
            if (itemParam.align == TextAlign.center || itemParam.align == TextAlign.right)
            {
                if (i2 != 0)
                {
                    _3 = new Vector3((itemParam.areaSize.x - xPx) * (itemParam.align == TextAlign.center ? 0.5f : 1f),
                        0, 0f);
                    if (pixelSnap)
                    {
                        _3.x = Mathf.RoundToInt(_3.x);
                        _3.y = Mathf.RoundToInt(_3.y);
                        _3.z = Mathf.RoundToInt(_3.z);
                    }
                    for (var o = i - i2; o < i; o++)
                    {
                        newMeshVert[o*4] += _3;
                        newMeshVert[o*4 + 1] += _3;
                        newMeshVert[o*4 + 2] += _3;
                        newMeshVert[o*4 + 3] += _3;
                    }
                    if (embedIndex != -1)
                    {
                        Vector2 add = new Vector2(_3.x, _3.y);
                        for (int r = embedIndex; r < embedsCount; r++)
                            embeds[r].position += add;
                        embedIndex = -1;
                    }
                }
            }

            if(itemParam.valign == TextVAlign.bottom)
            {
                // yPx is the pen y of the last line, not its bottom edge. For example, an area 100
                // high with two lines of ffg 36 has yPx 36, so everything moves down 64.
                float height = itemParam.areaSize.y - yPx;
                if(pixelSnap) height = Mathf.RoundToInt(height);
                for(int o=0; o<i<<2; o++)
                    newMeshVert[o].y+=height;

                for (int r = 0; r < embedsCount; r++)
                    embeds[r].position.y += height;

            }

            if (itemParam.valign == TextVAlign.middle)
            {
                // Middle alignment moves everything by half the bottom-alignment distance.
                float height = (itemParam.areaSize.y - yPx)*0.5f;
                if (pixelSnap) height = Mathf.RoundToInt(height);
                for (int o = 0; o < i << 2; o++)
                    newMeshVert[o].y += height;
                for (int r = 0; r < embedsCount; r++)
                    embeds[r].position.y += height;

            }



            // With pixelCorrect, every vertex is offset by 0.65 in both x and y.
            if (pixelCorrect)
            {
                for (var o = 0; o < i << 2; o++)
                {
                    newMeshVert[o][0] += 0.65f;
                    newMeshVert[o][1] += 0.65f;
                }
            }

            
            //---------------------------------
            if (newMeshVert.Length < 60000)
            {
                textMesh.mesh.Clear();
                textMesh.mesh.vertices = newMeshVert;
                textMesh.mesh.normals = newMeshNor;
                textMesh.mesh.triangles = newMeshTris;
                textMesh.mesh.colors = newMeshCols;
                textMesh.mesh.uv = newMeshUv;
            }
            else
            {
                Debug.Log("more then 60 000");
            }

            // finalProcessing runs after all alignment, so it sees each embed's final position.
            for (int r = 0; r < embedsCount; r++)
            {
                TextEmbed te = embeds[r];
                if (te.finalProcessing != null)
                    te.finalProcessing(te);
            }
            //---------------------------------

            textMesh.mesh.RecalculateBounds();
            // The size is the extent of the uploaded quads' bounds, with alignment offsets
            // included.
            par.calculatedSize.x = textMesh.mesh.bounds.size.x;
            par.calculatedSize.y = textMesh.mesh.bounds.size.y;
        }
    }
}
