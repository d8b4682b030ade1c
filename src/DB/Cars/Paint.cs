/*
 * Keeps a static registry of car paint samples, grouped in sections of a hundred IDs, and defines
 * the per-paint object that wraps a Unity material. PrepareShaders must run first, because it
 * builds the shader table, the texture cache, the section arrays and the unlock thresholds that
 * GetSample, Load, Save, Init and the progress methods read. Init then subscribes to changes in
 * the paints collection count and works out which partitions the current count has already opened.
 * Each later change may open the next partition and queue a reward. Load and Save carry each
 * sample's opened flag as one 64-bit mask per section, and textures are shared through a
 * reference-counted cache keyed by name.
 */
using System.Text;
using UnityEngine;
using LanteTra.Common;
using DB.Events;
using DB.GUI.Rewards;
using DB.Progress.Collections;
using System;
using System.Collections.Generic;
using DB.Activty;
using LanteTra.Develop;

namespace DB.Cars
{
    /// <summary>
    /// Values 0 to 5 equal the cache section numbers of their samples. Anodized is 6, but its
    /// samples live in section 7 because section 6 holds chrome, so GetByType and paintPartition
    /// translate between the two.
    /// </summary>
    public enum PaintPartition
    {
        standart = 0,
        polish = 1,
        mate = 2,
        matallic = 3,
        pearl = 4,
        chamelion = 5,
        anodized = 6,
    }

    /// <summary>
    /// One step of the unlock ladder: the paints collection count at which the partition opens, and
    /// the gold and silver prices that GetPaintCost reports.
    /// </summary>
    public struct PaintOpeningData
    {
        public PaintPartition partition;
        public int collectionCount;
        public int gold, silver;

        /// <summary>
        /// Silver comes before gold here, although the fields are declared gold first; for example,
        /// (mate, 30, 20000, 120) gives silver 20000 and gold 120.
        /// </summary>
        public PaintOpeningData(PaintPartition partition, int collectionCount, int silver, int gold)
        {
            this.partition = partition;
            this.collectionCount = collectionCount;
            this.gold = gold;
            this.silver = silver;
        }
    }

    public class Paint
    {
        /// <summary>
        /// One texture from Resources shared by every paint that locks it. It is loaded on the
        /// first Lock and unloaded on the last Release.
        /// </summary>
        class TextureUnity
        {
            int linkCount;
            string id;
            Texture texture;

            public TextureUnity(string id)
            {
                this.id = id;
                linkCount = 0;
                texture = null;
            }

            /// <summary>
            /// Loading happens only when the count reaches exactly 1, so Lock and Release must be
            /// paired one to one for the load and unload to line up.
            /// </summary>
            public Texture Lock()
            {
                ++linkCount;
                if (linkCount == 1)
                {
                    texture = UnityEngine.Resources.Load<Texture>("texture/paint/" + id);
                }

                return texture;
            }

            /// <summary>
            /// The texture is unloaded and dropped only when the count returns to exactly 0. The
            /// entry itself stays in textureCash, so a later Lock loads the texture again.
            /// </summary>
            public void Release()
            {
                --linkCount;
                if (linkCount == 0)
                {
                    UnityEngine.Resources.UnloadAsset(texture);
                    texture = null;
                }
            }
        }

        #region public fields, properties

        protected MaterialShader _type;
        protected Material _material;
        public Texture _cubemap;
        protected Texture _aeroTexture;

        public Color baseColor;
        #endregion

        #region private fields

        int _sampleID;
        /// <summary>
        /// Set by PrepareToWheels and never cleared, so every later Prepare sets the wheel keyword
        /// again.
        /// </summary>
        bool forWheels;

        /// <summary>
        /// Index into openingSequence of the next partition still to open. It equals
        /// openingSequence.Length once every partition is open.
        /// </summary>
        static int openedPartitionIndex;
        #endregion

        #region Static Variables
        /// <summary>
        /// Filled once by PrepareShaders. Slots 0 to 7 follow the section order, 20 and 21 hold two
        /// more shaders, and the remaining slots stay null.
        /// </summary>
        protected static Shader[] shaderCach;
        protected static Shader missedShader;
        /// <summary>
        /// Maps a texture name to its shared reference-counted unit; see LockTexture and
        /// ReleaseTexture.
        /// </summary>
        static Dictionary<string, TextureUnity> textureCash;
        /// <summary>
        /// Outer index is the sample ID divided by 100 and inner index is the ID modulo 100.
        /// Sections that were never registered stay null, and GetSample and Save both check for
        /// that.
        /// </summary>
        static MaterialCashEntry[][] materialCash;
        static Paint_Missed missedPaint;
        /// <summary>
        /// Thresholds in ascending collectionCount order; Init and CollectionItemsChanged both
        /// depend on this order when they pick the next partition.
        /// </summary>
        static PaintOpeningData[] openingSequence;
        // the anodized paints stand after the chrome ones (#06), which are no partition of their own
        const int anodizedSection = 7;
        #endregion

        #region properteis
        public Material material { get { return _material; } }
        public int sample { get { return _sampleID; } }

        /// <summary>
        /// Derived from the hundreds digit of the sample ID: 703 gives 7 and reports anodized,
        /// while 312 gives 3 and casts directly to matallic.
        /// </summary>
        public PaintPartition paintPartition { get { return _sampleID / 100 == anodizedSection ? PaintPartition.anodized : (PaintPartition)(_sampleID / 100); } }
        #endregion

        #region other
        /// <summary>
        /// Pushes the stored cubemap and aerography textures into the material. For wheel paints it
        /// replaces the whole keyword list with the single wheel keyword.
        /// </summary>
        public virtual void Prepare()
        {
            material.SetTexture("_Cube", _cubemap);
            material.SetTexture("_Aerography", _aeroTexture);

            if (forWheels)
            {
                material.shaderKeywords = new string[] { "PAINT_WHEEL_ON" };
            }
        }

        /// <summary>
        /// The texture is kept in the field even when there is no material yet, so a later Prepare
        /// can apply it.
        /// </summary>
        public virtual void SetCubemap(Texture cubemap)
        {
            _cubemap = cubemap;

            if (material != null)
            {
                material.SetTexture("_Cube", cubemap);
            }
        }

        public virtual void SetAerography(Texture aerography)
        {
            _aeroTexture = aerography;

            if (material != null)
            {
                material.SetTexture("_Aerography", aerography);
            }
        }

        /// <summary>
        /// Returns this paint so the call can be chained. If the material is created later, Prepare
        /// applies the keyword through the flag.
        /// </summary>
        public Paint PrepareToWheels()
        {
            forWheels = true;

            if (material != null)
            {
                material.shaderKeywords = new string[] { "PAINT_WHEEL_ON" };
            }

            return this;
        }
        #endregion

        #region Copy-Paste

        /// <summary>
        /// The base type has no material of its own to copy, so calling Clone on a type that does
        /// not override it throws.
        /// </summary>
        public virtual Paint Clone()
        {
            throw new Exception("Material clone exception");
        }

        /// <summary>
        /// Copies only the textures and the sample ID. The material, baseColor and wheel flag are
        /// left to the target.
        /// </summary>
        protected virtual void CloneParamsTo(Paint target)
        {
            target._aeroTexture = _aeroTexture;
            target._cubemap = _cubemap;
            target._sampleID = _sampleID;
        }

        /// <summary>
        /// Takes the source's material reference rather than a copy, so both paints then share one
        /// material. Destroying it through Remove on either one affects both.
        /// </summary>
        public Paint Replace(Paint source)
        {
            _material = source._material;
            _cubemap = source._cubemap;
            _aeroTexture = source._aeroTexture;

            return this;
        }

        /// <summary>
        /// Drops the reference without destroying the material, for a paint that shares it with
        /// another holder.
        /// </summary>
        public void ReleaseResource()
        {
            _material = null;
        }
        #endregion

        /// <summary>
        /// Destroys the Unity material object and clears the reference, so a second call does
        /// nothing.
        /// </summary>
        public virtual void Remove()
        {
            if (_material != null)
            {
                UnityEngine.Object.Destroy(_material);
                _material = null;
            }
        }


        #region static methods
        /// <summary>
        /// Opens at most one partition per event. For example, if the index points at mate (30) and
        /// the count jumps from 28 to 85, only mate opens and the index moves to metallic (80),
        /// which waits for the next change.
        /// </summary>
        static void CollectionItemsChanged(Collection_ItemsContChange evnt)
        {
            switch (evnt.item)
            {
                case CollectionItemID.paints:
                    {
                        Debug.Log("Aerograph count changed " + evnt.count + " -> " + evnt.delta);

                        // Every partition is already open, so there is nothing left to compare.
                        if (openedPartitionIndex >= openingSequence.Length)
                        {
                            return;
                        }

                        PaintOpeningData nextCandidate = openingSequence[openedPartitionIndex];

                        if (nextCandidate.collectionCount <= evnt.count)
                        {
                            RewardAction.EnqueueRewards(new PaintOpened(openedPartitionIndex));

                            // Advancing the index keeps the same partition from being rewarded
                            // twice on later count changes.
                            ++openedPartitionIndex;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Must run after PrepareShaders, which creates openingSequence. It subscribes once per
        /// call.
        /// </summary>
        public static void Init()
        {
            Manager.onCollection_ItemCountChange += CollectionItemsChanged;

            int count = Storage.GetItems(CollectionItemID.paints).count;

            // Defaults to all open, for when the count already meets every threshold.
            openedPartitionIndex = openingSequence.Length;

            // Finds the first threshold the count has not reached. For example, a count of 40
            // passes 0, 5 and 30, stops at 80, and sets the index to 3, which is metallic.
            for (int i = 0; i < openingSequence.Length; ++i)
            {
                if (openingSequence[i].collectionCount > count)
                {
                    Debug.Log("Это нужный ! " + count + "   " + openingSequence[i].collectionCount);
                    openedPartitionIndex = i;

                    break;
                }
            }
        }

        /// <summary>
        /// Returns how far the current count and the count after adding delta lie between the last
        /// opened threshold and the next one, as fractions. For example, with the index at
        /// metallic, last = 30 and next = 80, so the span is 50. A current count of 40 and a delta
        /// of 5 give (0.2, 0.3).
        /// </summary>
        public static Range GetProgressDelta(int delta)
        {
            int currentCount = Storage.GetItems(CollectionItemID.paints).count;

            // With nothing left to open, the bar is shown full.
            if (openedPartitionIndex >= openingSequence.Length)
            {
                return new Range(1f, 1f);
            }

            int lastCount = openedPartitionIndex == 0 ? 0 : openingSequence[openedPartitionIndex - 1].collectionCount;
            int nextCount = delta + currentCount;

            float fullSum = openingSequence[openedPartitionIndex].collectionCount - lastCount;

            // The fractions are not clamped, so a delta that passes the next threshold gives an
            // upper bound above 1.
            return new Range(((float)currentCount - lastCount) / fullSum, ((float)nextCount - lastCount) / fullSum);
        }

        /// <summary>
        /// Needs materialCash from PrepareShaders. It only sets opened flags and never clears them,
        /// so samples unlocked before Load stay unlocked.
        /// </summary>
        public static void Load(Dictionary<string, object> data)
        {
            List<object> buyed = data.GetArray("bougth", 10);

            for (int i=0; i<buyed.Count; ++i)
            {
                // Each array entry is a decimal bit mask for the section at the same index, as
                // written by Save.
                ulong mask = ulong.Parse(buyed[i].ToString());

                MaterialCashEntry[] partition = materialCash[i];

                if (partition != null)
                {
                    // Bit j marks the sample at offset j of the section as opened. For example, a
                    // mask of 5 opens offsets 0 and 2.
                    for (int j = 0; j < 64; ++j)
                    {
                        bool value = ((mask >> j) & (ulong)1) != 0;

                        if (value)
                        {
                            partition[j].opened = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes {"bougth":[m0,m1,...]} with one mask per section in materialCash. Null sections
        /// write 0, so positions stay aligned with the section indices for Load.
        /// </summary>
        public static void Save(StringBuilder stream)
        {
            stream.Append('{');

            stream.Append("\"bougth\":[");

            for (int i=0; i<materialCash.Length; ++i)
            {
                MaterialCashEntry[] partition = materialCash[i];
                ulong mask = 0;

                if (partition != null)
                {
                    for (int j = 0; j < partition.Length; ++j)
                    {
                        MaterialCashEntry entry = partition[j];
                        if (entry.paint != null && entry.opened)
                        {
                            // The shift is done in 32 bits, so this holds only for offsets below
                            // 32. The largest section registered below has 21 entries.
                            mask|=(ulong)((uint)1<<j);
                        }
                    }
                }

                // A comma goes before every mask except the first, which keeps the array valid
                // JSON.
                if (i!=0)
                {
                    stream.Append(',');
                }

                stream.Append(mask);
            }

            stream.Append(']');

            stream.Append('}');
        }

        /// <summary>
        /// Runs its body only once. Every later call returns at once because shaderCach is already
        /// set.
        /// </summary>
        public static void PrepareShaders()
        {
            if (shaderCach != null)
            {
                return;
            }

            // Shaders are looked up before any sample paint below is constructed.
            shaderCach = new Shader[120];

            #region #00 standart
            shaderCach[0] = Shader.Find("cars/paint/gloss");
            shaderCach[1] = Shader.Find("cars/paint/polish");
            shaderCach[2] = Shader.Find("cars/paint/mate");
            shaderCach[3] = Shader.Find("cars/paint/metallic");
            shaderCach[4] = Shader.Find("cars/paint/pearl");
            shaderCach[5] = Shader.Find("cars/paint/chamelion");
            shaderCach[6] = Shader.Find("cars/paint/chrome");
            shaderCach[7] = Shader.Find("cars/paint/anodized");
            shaderCach[20] = Shader.Find("cars/paint/glass");
            shaderCach[21] = Shader.Find("cars/paint/falloff");
            #endregion
            #region other
            missedShader = Shader.Find("dbm/paint/missed");
            #endregion

            textureCash = new Dictionary<string, TextureUnity>(50);

            // Twelve sections, of which 8, 9 and 11 are never allocated. Section 10 has two slots,
            // but only its first is filled.
            materialCash = new MaterialCashEntry[12][];
            missedPaint = new Paint_Missed();
            #region material-register

            // Each section array must be allocated before its SetSample calls, with a length above
            // the largest offset used, because SetSample indexes it directly.
            materialCash[0] = new MaterialCashEntry[21];
            #region #00
            SetSample(0, new Paint_Gloss(new Color(1f, 1f, 1f)));
            SetSample(1, new Paint_Gloss(new Color(0.05f, 0.05f, 0.05f)));
            SetSample(2, new Paint_Gloss(new Color(0.807f, 0.807f, 0.807f)));
            SetSample(3, new Paint_Gloss(new Color(1, 1, 0)));
            SetSample(4, new Paint_Gloss(new Color(1, 1, 0.268f)));
            SetSample(5, new Paint_Gloss(new Color(1, 1, 0.564f)));
            SetSample(6, new Paint_Gloss(new Color(1, 0, 0)));
            SetSample(7, new Paint_Gloss(new Color(1, 0.223f, 0.223f)));
            SetSample(8, new Paint_Gloss(new Color(1, 0.49f, 0.49f)));
            SetSample(9, new Paint_Gloss(new Color(0, 0, 1)));
            SetSample(10, new Paint_Gloss(new Color(0.368f, 0.368f, 1)));
            SetSample(11, new Paint_Gloss(new Color(0.654f, 0.654f, 1)));
            SetSample(12, new Paint_Gloss(new Color(0, 1, 0)));
            SetSample(13, new Paint_Gloss(new Color(0, 0.545f, 0)));
            SetSample(14, new Paint_Gloss(new Color(0.176f, 0.792f, 0.176f)));
            SetSample(15, new Paint_Gloss(new Color(0.376f, 0.2f, 0.074f)));
            SetSample(16, new Paint_Gloss(new Color(0.458f, 0.298f, 0.141f)));
            SetSample(17, new Paint_Gloss(new Color(0.776f, 0.611f, 0.427f)));
            SetSample(18, new Paint_Gloss(new Color(0.294f, 0, 0.286f)));
            SetSample(19, new Paint_Gloss(new Color(0.388f, 0.015f, 0.376f)));
            SetSample(20, new Paint_Gloss(new Color(0.572f, 0.152f, 0.56f)));
            #endregion
            #endregion

            #region #01
            materialCash[1] = new MaterialCashEntry[21];
            SetSample(100, new Paint_Polish(new Color(1f, 1f, 1f)));
            SetSample(101, new Paint_Polish(new Color(0.05f, 0.05f, 0.05f)));
            SetSample(102, new Paint_Polish(new Color(0.807f, 0.807f, 0.807f)));
            SetSample(103, new Paint_Polish(new Color(1, 1, 0)));
            SetSample(104, new Paint_Polish(new Color(1, 1, 0.268f)));
            SetSample(105, new Paint_Polish(new Color(1, 1, 0.564f)));
            SetSample(106, new Paint_Polish(new Color(1, 0, 0)));
            SetSample(107, new Paint_Polish(new Color(1, 0.223f, 0.223f)));
            SetSample(108, new Paint_Polish(new Color(1, 0.49f, 0.49f)));
            SetSample(109, new Paint_Polish(new Color(0, 0, 1)));
            SetSample(110, new Paint_Polish(new Color(0.368f, 0.368f, 1)));
            SetSample(111, new Paint_Polish(new Color(0.654f, 0.654f, 1)));
            SetSample(112, new Paint_Polish(new Color(0, 1, 0)));
            SetSample(113, new Paint_Polish(new Color(0, 0.545f, 0)));
            SetSample(114, new Paint_Polish(new Color(0.176f, 0.792f, 0.176f)));
            SetSample(115, new Paint_Polish(new Color(0.376f, 0.2f, 0.074f)));
            SetSample(116, new Paint_Polish(new Color(0.458f, 0.298f, 0.141f)));
            SetSample(117, new Paint_Polish(new Color(0.776f, 0.611f, 0.427f)));
            SetSample(118, new Paint_Polish(new Color(0.294f, 0, 0.286f)));
            SetSample(119, new Paint_Polish(new Color(0.388f, 0.015f, 0.376f)));
            SetSample(120, new Paint_Polish(new Color(0.572f, 0.152f, 0.56f)));
            #endregion

            #region #02
            materialCash[2] = new MaterialCashEntry[15];
            SetSample(200, new Paint_Mate("mate.0", new Color(0.1f, 0.001f, 0.1f)));
            SetSample(201, new Paint_Mate("mate.1", new Color(0, 0.7f, 0)));
            SetSample(202, new Paint_Mate("mate.2", new Color(0.05f, 0.3f, 0.7f)));
            SetSample(203, new Paint_Mate("mate.3", new Color(0.95f, 0.9f, 0.05f)));
            SetSample(204, new Paint_Mate("mate.4", new Color(0.05f, 0.05f, 0.05f)));
            SetSample(205, new Paint_Mate("mate.5", new Color(0.94f, 0.572f, 0)));
            SetSample(206, new Paint_Mate("mate.6", new Color(0.87f, 0.207f, 0.207f)));
            SetSample(207, new Paint_Mate("mate.7", new Color(0.623f, 0.819f, 0.447f)));
            SetSample(208, new Paint_Mate("mate.8", new Color(0, 0.278f, 0.815f)));
            SetSample(209, new Paint_Mate("mate.9", new Color(0, 0.69f, 0.729f)));
            SetSample(210, new Paint_Mate("mate.10", new Color(1, 0.3f, 0.247f)));
            SetSample(211, new Paint_Mate("mate.11", new Color(0.623f, 0.827f, 0.905f)));
            SetSample(212, new Paint_Mate("mate.12", new Color(0.45f, 0.831f, 0.298f)));
            SetSample(213, new Paint_Mate("mate.13", new Color(0.388f, 0.16f, 0.862f)));
            SetSample(214, new Paint_Mate("mate.14", new Color(0.68f, 0.68f, 0.68f)));
            #endregion

            #region #03
            materialCash[3] = new MaterialCashEntry[15];
            SetSample(300, new Paint_Metallic("metallic.0", new Color(0.65f, 0.65f, 0.65f)));
            SetSample(301, new Paint_Metallic("metallic.1", new Color(0.9f, 0.1f, 0.9f)));
            SetSample(302, new Paint_Metallic("metallic.2", new Color(0.95f, 0.95f, 0.95f)));
            SetSample(303, new Paint_Metallic("metallic.3", new Color(0.4f, 0.9f, 0.4f)));
            SetSample(304, new Paint_Metallic("metallic.4", new Color(0.713f, 0.898f, 0.964f)));
            SetSample(305, new Paint_Metallic("metallic.5", new Color(0.564f, 0.125f, 0.125f)));
            SetSample(306, new Paint_Metallic("metallic.6", new Color(0.815f, 0.435f, 0.133f)));
            SetSample(307, new Paint_Metallic("metallic.7", new Color(0.784f, 0.094f, 0.094f)));
            SetSample(308, new Paint_Metallic("metallic.8", new Color(0.62f, 0.06f, 0.06f)));
            SetSample(309, new Paint_Metallic("metallic.9", new Color(0.054f, 0.337f, 0.447f)));
            SetSample(310, new Paint_Metallic("metallic.10", new Color(0.027f, 0.168f, 0.223f)));
            SetSample(311, new Paint_Metallic("metallic.11", new Color(0.792f, 0.756f, 0.137f)));
            SetSample(312, new Paint_Metallic("metallic.12", new Color(0.65f, 0.635f, 0.123f)));
            SetSample(313, new Paint_Metallic("metallic.13", new Color(0.235f, 0.552f, 0.29f)));
            SetSample(314, new Paint_Metallic("metallic.14", new Color(0.17f, 0.38f, 0.19f)));
            #endregion

            #region #04
            materialCash[4] = new MaterialCashEntry[9];
            SetSample(400, new Paint_Pearl("pearl.0", new Color(1, 1, 1)));
            SetSample(401, new Paint_Pearl("pearl.1", new Color(0.4f, 0.9f, 0.4f)));
            SetSample(402, new Paint_Pearl("pearl.2", new Color(0.95f, 0.25f, 0.5f)));
            SetSample(403, new Paint_Pearl("pearl.3", new Color(0.95f, 0.95f, 0.1f)));
            SetSample(404, new Paint_Pearl("pearl.4", new Color(0.313f, 0.572f, 0.568f)));
            SetSample(405, new Paint_Pearl("pearl.5", new Color(0.411f, 0.411f, 0.705f)));
            SetSample(406, new Paint_Pearl("pearl.6", new Color(0.805f, 0.105f, 0.043f)));
            SetSample(407, new Paint_Pearl("pearl.7", new Color(0.203f, 0.25f, 0.537f)));
            SetSample(408, new Paint_Pearl("pearl.8", new Color(0.611f, 0.584f, 0.094f)));
            #endregion

            #region #05
            materialCash[5] = new MaterialCashEntry[5];
            SetSample(500, new Paint_Chamelion("chamel.0", new Color(0, 0.9f, 0)));
            SetSample(501, new Paint_Chamelion("chamel.1", new Color(1, 0.2f, 0.1f)));
            SetSample(502, new Paint_Chamelion("chamel.2", new Color(0.1f, 0.7f, 1f)));
            SetSample(503, new Paint_Chamelion("chamel.3", new Color(0.843f, 0.823f, 0.439f)));
            SetSample(504, new Paint_Chamelion("chamel.4", new Color(0.65f, 0.65f, 0.364f)));
            #endregion

            #region #06
            materialCash[6] = new MaterialCashEntry[6];
            SetSample(600, new Paint_Chrome(new Color(1, 1, 1)));
            SetSample(601, new Paint_Chrome(new Color(0.31f, 1f, 0.75f)));
            SetSample(602, new Paint_Chrome(new Color(0.37f, 0.32f, 1f)));
            SetSample(603, new Paint_Chrome(new Color(1f, 1f, 0)));
            SetSample(604, new Paint_Chrome(new Color(0.5f, 0.5f, 0.5f)));
            SetSample(605, new Paint_Chrome(new Color(1f, 0.5f, 0)));
            #endregion

            #region #07
            materialCash[7] = new MaterialCashEntry[6];
            SetSample(700, new Paint_Anodized("anodized.0", new Color(0, 0, 1)));
            SetSample(701, new Paint_Anodized("anodized.1", new Color(0, 1, 0)));
            SetSample(702, new Paint_Anodized("anodized.2", new Color(1, 0, 0)));
            SetSample(703, new Paint_Anodized("anodized.3", new Color(1f, 0.498f, 0f)));
            SetSample(704, new Paint_Anodized("anodized.4", new Color(0, 0, 0)));
            SetSample(705, new Paint_Anodized("anodized.5", new Color(1, 1, 1)));
            #endregion

            #region #0a-b
            materialCash[10] = new MaterialCashEntry[2];
            SetSample(1000, new Paint_Glass(new Color(0.6f, 0.6f, 0.6f)));
            #endregion

            // Ascending thresholds. Chrome and glass have no entry, so GetPaintCost returns its
            // fallback values for any partition not listed here.
            openingSequence = new PaintOpeningData[]
            {
                new PaintOpeningData(PaintPartition.standart, 0, 5000, 50),
                new PaintOpeningData(PaintPartition.polish, 5, 10000, 75),
                new PaintOpeningData(PaintPartition.mate, 30, 20000, 120),
                new PaintOpeningData(PaintPartition.matallic, 80, 40000, 170),
                new PaintOpeningData(PaintPartition.pearl, 130, 60000, 180),
                new PaintOpeningData(PaintPartition.chamelion, 190, 80000, 190),
                new PaintOpeningData(PaintPartition.anodized, 260, 100000, 200),
            };
        }

        /// <summary>
        /// Replaces any earlier entry at this ID with a new one whose opened flag is unset. It also
        /// stamps the ID on the paint so that sample and paintPartition can report it.
        /// </summary>
        static void SetSample(int id, Paint paint)
        {
            MaterialCashEntry entry;
            entry = new MaterialCashEntry();
            entry.paint = paint;

            // For example, ID 312 splits into section 3 and offset 12.
            int section = id / 100;
            int offset = id % 100;

            materialCash[section][offset] = entry;
            paint._sampleID = id;
        }

        /// <summary>
        /// Returns the shared registered instance itself, not a copy. For any ID that does not
        /// resolve, it returns the single missedPaint object and reports a warning.
        /// </summary>
        public static Paint GetSample(int id)
        {
            int section = id / 100;
            int offset = id % 100;


            // Integer division truncates toward zero, so -5 gives section 0 and offset -5, which
            // the offset check below then catches.
            if (section < 0 || section >= materialCash.Length)
            {
                DevTools.Report("Invalid Car Paint #" + id + " ", "Unknown paint set " + section, ReportLevel.warning);
                return missedPaint;
            }

            MaterialCashEntry[] source = materialCash[section];

            if (source == null)
            {
                DevTools.Report("Invalid Car Paint #" + id + " ", "Paint set is null" + section, ReportLevel.warning);
                return missedPaint;
            }

            if (offset < 0 || offset >= source.Length)
            {
                DevTools.Report("Invalid Car Paint #" + id + " ", "Offset out of range " + offset, ReportLevel.warning);
                return missedPaint;
            }

            // A slot can exist and still be empty, as with offset 1 of section 10.
            Paint result = materialCash[section][offset].paint;

            if (result == null)
            {
                DevTools.Report("Invalid Car Paint #" + id + " ", "Paint is null", ReportLevel.warning);
                return missedPaint;
            }

            return result;
        }

        /// <summary>
        /// Unlike GetSample, this does no range or null checks, so an ID outside an allocated
        /// section throws. The flag set here is written out by the next Save.
        /// </summary>
        public static void UnlockSample(int id)
        {
            int section = id / 100;
            int offset = id % 100;

            materialCash[section][offset].opened = true;
        }

        /// <summary>
        /// Returns the section array directly, so changes to its entries affect the registry.
        /// </summary>
        public static MaterialCashEntry[] GetByType(PaintPartition partition)
        {
            return materialCash[partition == PaintPartition.anodized ? anodizedSection : (int)partition];
        }

        /// <summary>
        /// Searches openingSequence linearly for the first entry with this partition. The opened
        /// state is recomputed from the current collection count, not from openedPartitionIndex.
        /// </summary>
        public static PartitionCost GetPaintCost(PaintPartition partition)
        {
            PartitionCost result;

            // These fallback values are returned unchanged for a partition with no opening entry.
            result = new PartitionCost();
            result.openned = false;
            result.goldCost = 9999;
            result.silverCost = 9999999;
            result.openningCount = ushort.MaxValue;

            for (int i = 0; i < openingSequence.Length; ++i)
            {
                PaintOpeningData data = openingSequence[i];

                if (data.partition == partition)
                {
                    result.openningCount = data.collectionCount;
                    result.openned = data.collectionCount <= Storage.GetItems(CollectionItemID.paints).count;
                    result.goldCost = data.gold;
                    result.silverCost = data.silver;

                    return result;
                }
            }

            return result;
        }

        /// <summary>
        /// Creates the shared unit on first use of a name, then locks it. Needs textureCash from
        /// PrepareShaders.
        /// </summary>
        protected static Texture LockTexture(string name)
        {
            TextureUnity uTexture = null;

            if (textureCash.ContainsKey(name))
            {
                uTexture = textureCash[name];
            }
            else
            {
                uTexture = new TextureUnity(name);
                textureCash[name] = uTexture;
            }

            return uTexture.Lock();
        }

        /// <summary>
        /// Names that were never locked are ignored. Entries are not removed from the cache when
        /// their count reaches zero.
        /// </summary>
        protected static void ReleaseTexture(string name)
        {
            if (textureCash.ContainsKey(name))
            {
                TextureUnity uTexture = textureCash[name];
                uTexture.Release();
            }
        }
        #endregion

    }
}
