/*
 * Keeps a static registry of named texture atlases. Each atlas is parsed from a text map into
 * named sprites, and each sprite holds a uv rect and a natural size. Atlases registered by Add
 * stay until UnloadAllAtlas. Temporary atlases are loaded from Resources by LockTemporary and
 * counted per lock; UnlockTemporary unloads and drops an atlas when its count returns to zero. The
 * sprite indexer logs metrics for an unloaded atlas or a missing sprite, and for a missing sprite
 * it returns a 1×1 white placeholder.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;
using LanteTra.Develop;

namespace LanteTra.UI
{
    /// <summary>
    /// Because AtlasSprite is a struct, FlopU and FlopV swap the edges of the variable they are
    /// called on and return a copy of the result.
    /// </summary>
    public struct AtlasSprite
    {
        /// <summary>
        /// Atlas texture
        /// </summary>
        public Texture2D texture;
        /// <summary>
        /// Sprite texture region
        /// </summary>
        public StyleRect uv;
        /// <summary>
        /// Sprite natural width
        /// </summary>
        public Unit width;
        /// <summary>
        /// Sprite natural height
        /// </summary>
        public Unit height;

        /// <summary>
        /// Invert the horisontal axis
        /// </summary>
        public AtlasSprite FlopU()
        {
            var tmp = uv.left;
            uv.left = uv.right;
            uv.right = tmp;
            return this;
        }

        /// <summary>
        /// Invert the vertical axis
        /// </summary>
        public AtlasSprite FlopV()
        {
            var tmp = uv.top;
            uv.top = uv.bottom;
            uv.bottom = tmp;
            return this;
        }

        /// <summary>
        /// Scales only the natural size and leaves uv untouched, so a 64×32 sprite multiplied by
        /// 0.5 becomes 32×16 while still showing the same texture region.
        /// </summary>
        public static AtlasSprite operator *(AtlasSprite a, float k)
        {
            AtlasSprite atlas = a;
            atlas.width *= k;
            atlas.height *= k;
            return atlas;
        }
    }

    public class Atlas
    {
        /// <summary>
        /// Pairs an atlas with its lock count. Only LockTemporary and UnlockTemporary change the
        /// count, and entries made by Add start at zero.
        /// </summary>
        private class AtlasHandler
        {
            public Atlas atlas;
            public int lockCount;
            public AtlasHandler(Atlas atlas)
            {
                this.atlas = atlas;
                this.lockCount = 0;
            }
        }

        enum AtlasType
        {
            staticLoaded,
            loadedFromResources,
        }

        /// <summary>
        /// Keyed by registry name. For temporary atlases this name can differ from the folder,
        /// which becomes the atlas's own name used in log messages.
        /// </summary>
        static Dictionary<string, AtlasHandler> list = new Dictionary<string, AtlasHandler>();

        public readonly Texture2D texture;
        TextAsset mapAsset;
        Dictionary<string, AtlasSprite> sprites;
        string name;
        AtlasType type;

        private Atlas(Texture2D texture, string name)
        {
            this.texture = texture;
            sprites = new Dictionary<string, AtlasSprite>();
            this.name = name;
        }

        public static void Add(string name, Atlas atlas)
        {
            // On a duplicate name this overload warns and then overwrites the old entry without
            // unloading it.
            if (list.ContainsKey(name)) DevTools.Report("Atlas '" + name + "' already exists", string.Empty, ReportLevel.warning);
            var info = new AtlasHandler(atlas);
            list[name] = info;
        }

        public static void Add(string name, Texture2D atlas, string map, Func<float, Unit> sizeProcessing = null)
        {
            Atlas newAtlas = new Atlas(atlas, name);
            newAtlas.type = AtlasType.staticLoaded;
            newAtlas.Parse(map, sizeProcessing);
            AtlasHandler info = new AtlasHandler(newAtlas);
            // Unlike the other overload, Dictionary.Add throws ArgumentException if the name is
            // already registered.
            list.Add(name, info);
        }

        [Obsolete("Depricated", true)]
        public static void Remove(string name)
        {
            var info = list[name];
            info.atlas.Unload();
            list.Remove(name);
        }

        /// <summary>
        /// While true, Unload accepts static atlases, so it is raised only for the duration of
        /// UnloadAllAtlas.
        /// </summary>
        private static bool removaAllAtlas;

        public static void UnloadAllAtlas()
        {
            removaAllAtlas = true;
            // Unload does not touch the dictionary, so iterating it here and clearing it
            // afterwards is valid.
            foreach (var f in list)
            {
                f.Value.atlas.Unload();
            }
            list.Clear();
            removaAllAtlas = false;
        }

        [Obsolete("Depricated", true)]
        public static Atlas LoadTemporary(string folder, Func<float, Unit> sizeProcessing = null)
        {
            var texture = Resources.Load(folder + "atlas") as Texture2D;
            var mapF = Resources.Load(folder + "map") as TextAsset;
            var result = new Atlas(texture, folder);
            result.Parse(mapF.text, sizeProcessing);
            result.mapAsset = mapF;
            result.type = AtlasType.loadedFromResources;
            return result;
        }

        static Func<float, Unit> auf;

        public static Atlas LockTemporary(string folder, string name)
        {
            // An already registered name is reused: the folder is ignored and only the lock count
            // grows.
            if(list.ContainsKey(name))
            {
                var info = list[name];
                info.lockCount ++;
                return info.atlas;
            }

            // Both assets are expected under the folder prefix. If the map asset is missing, mapF
            // is null and reading its text throws.
            var texture = Resources.Load(folder + "atlas") as Texture2D;
            var mapF = Resources.Load(folder + "map") as TextAsset;
            var result = new Atlas(texture, folder);
            // Converts pixel sizes into screen-height units, so a sprite 76 pixels tall becomes 76
            // / 760 = 0.1 of the screen height.
            result.Parse(mapF.text, (float size) => new Unit(size / 760, SUnit.screenHeight));
            result.mapAsset = mapF;
            result.type = AtlasType.loadedFromResources;

            var newInfo = new AtlasHandler(result);
            list[name] = newInfo;
            // A fresh handler starts at zero, so the first lock leaves the count at 1.
            newInfo.lockCount ++;
            return newInfo.atlas;
        }

        public static void UnlockTemporary(string name)
        {
            if(list.ContainsKey(name))
            {
                var info = list[name];
                info.lockCount --;
                // The atlas is unloaded only when the count is exactly zero. An entry added with
                // Add starts at zero, so unlocking it goes to -1 and leaves it loaded.
                if(info.lockCount == 0) 
                {
                    info.atlas.Unload();
                    list.Remove(name);
                }
                return;
            }
            // An unknown name only produces a warning and changes nothing.
            DevTools.Report("assimetric atlas unlock: "+ name, string.Empty, ReportLevel.warning);
        }

        public bool unloaded { get; private set; }
        public void Unload()
        {
            // The flag is set before the switch, so repeated calls return at once.
            if (unloaded) return;
            unloaded = true;
            switch(type)
            {
                case AtlasType.loadedFromResources:
                    Resources.UnloadAsset(this.texture);
                    Resources.UnloadAsset(this.mapAsset);
                    break;
                case AtlasType.staticLoaded:
                    // Static atlases can only be unloaded while UnloadAllAtlas is running;
                    // otherwise this throws.
                    if(!removaAllAtlas)
                        throw new Exception("Only temporary atlas can be removed");
                    break;
            }
        }

        public static bool ContainsAtlas(string name)
        {
            return list.ContainsKey(name);
        }

        public static Atlas Get(string name)
        {
            // Throws for an unknown name, so callers can check with ContainsAtlas first.
            if(!list.ContainsKey(name)) throw new Exception("Atlas " + name + " not found");
            return list[name].atlas;
        }

        public bool ContainsSprite(string name)
        {
            return sprites.ContainsKey(name);
        }

        public AtlasSprite this[string name]
        {
            get
            {
                // An unloaded atlas is reported but the lookup still goes on and returns the
                // stored sprite.
                if (unloaded){
                    Metrics.LogEvent("issue", new MetricEventParam[] {
                        new MetricEventParam("gui", new MetricEventParam[] {
                            new MetricEventParam("atlas", new MetricEventParam[] {
                                new MetricEventParam("unloaded", this.name)
                            })
                        })
                    });
                    System.Diagnostics.StackTrace t = new System.Diagnostics.StackTrace();
                    Metrics.LogError("Atlas " + this.name + " already unloaded. Sprite:" + name, t.ToString());
                }
                if (sprites.ContainsKey(name))
                {
                    return sprites[name];
                }
                Metrics.LogEvent("issue", new MetricEventParam[] {
                    new MetricEventParam("gui", new MetricEventParam[] {
                        new MetricEventParam("atlas", new MetricEventParam[] {
                            new MetricEventParam("not_contain", this.name + ":" + name)
                        })
                    })
                });
                DevTools.Report("Atlas " + this.name + " not contain sprite "+ name, string.Empty, ReportLevel.warning);
                // Placeholder for a missing sprite: the white texture, size 1, and a pixel rect
                // from 0,0 to 1,1.
                return new AtlasSprite()
                {
                    texture = Texture2D.whiteTexture,
                    width = new Unit(1),
                    height = new Unit(1),
                    uv = new StyleRect(0, 0, 1, 1, SUnit.pixel)
                };
            }
        }

        /// <summary>
        /// Each line has the form "key:u0 u1 u2 u3 w h", for example "icon:0 0 0.5 0.5 64 64". The
        /// four uv values are parsed with invariant culture and the last two are integer pixel
        /// sizes. A line whose colon is missing or comes first is skipped, and an extra space after
        /// the colon makes the first value empty so float.Parse throws.
        /// </summary>
        private void Parse(string map, Func<float, Unit> sizeProcessing)
        {
            var lines = map.Split(new char[] { '\n' });
            foreach (var line in lines)
            {
                var separaterIndex = line.IndexOf(':');
                if (separaterIndex < 1) continue;
                var key = line.Substring(0, separaterIndex);
                var values = line.Substring(separaterIndex + 1).Split(new char[] { ' ' });
                var newSprite = new AtlasSprite();
                newSprite.texture = texture;
                newSprite.uv = new StyleRect(
                    float.Parse(values[0], CultureInfo.InvariantCulture),
                    float.Parse(values[1], CultureInfo.InvariantCulture),
                    float.Parse(values[2], CultureInfo.InvariantCulture),
                    float.Parse(values[3], CultureInfo.InvariantCulture),
                    SUnit.uv);
                // Without sizeProcessing the raw pixel count becomes the Unit directly, using
                // Unit's single-argument constructor.
                newSprite.width = sizeProcessing != null ? sizeProcessing(int.Parse(values[4])) : new Unit(int.Parse(values[4]));
                newSprite.height = sizeProcessing != null ? sizeProcessing(int.Parse(values[5])) : new Unit(int.Parse(values[5]));

                // A repeated key in the map throws ArgumentException from Dictionary.Add.
                sprites.Add(key, newSprite);
            }
        }
    }
}
