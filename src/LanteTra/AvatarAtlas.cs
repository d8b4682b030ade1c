/*
 * Packs many equally sized avatar images into one 1024×1024 point-filtered texture, so UI rects
 * can show them as sub-rectangles of a single atlas. SetAvatar maps each URL to one grid slot
 * through sliceByURL. A new URL takes a free slot or evicts the slot assigned longest ago, paints
 * the placeholder into it and points dest at it. It then starts a download whose callback
 * overwrites the slot. All pixel edits go through the CPU copy atlasColors and reach the texture
 * through SetPixels32 and Apply.
 */
using System;
using System.Collections.Generic;
using LanteTra.Net.Request;
using LanteTra.UI;
using UnityEngine;

namespace LanteTra
{
    public class AvatarAtlas
    {
        Texture2D atlas;
        /// <summary>
        /// Grid of slots indexed [column, row]; arrayWidth and arrayHeight hold its dimensions.
        /// </summary>
        Slice[,] slices;

        int arrayWidth, arrayHeight;
        /// <summary>
        /// size is the edge of one avatar in pixels; fullSize adds the padding gap between
        /// neighbouring slots.
        /// </summary>
        int size, fullSize;

        /// <summary>
        /// Per-slot bookkeeping: whether it holds a URL, which URL, when it was assigned, and its
        /// pixel rectangle inside the atlas.
        /// </summary>
        struct Slice
        {
            public bool used;
            public bool locked;
            public float usedTime;
            public string url;
            public StyleRect textureRect;

            public Slice(StyleRect textureRect)
            {
                this.textureRect = textureRect;
                used = false; locked = false;
                url = null;
                usedTime = 0;
            }
        }

        struct SlicePosition
        {
            public int x, y;

            public SlicePosition(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// Reverse of Slice.url: tells which slot currently holds a URL; an entry is dropped when
        /// its slot is given to another URL.
        /// </summary>
        Dictionary<string, SlicePosition> sliceByURL;
        /// <summary>
        /// CPU copy of all atlas pixels, row-major with 1024 pixels per row, so pixel (x, y) sits
        /// at index x + y * 1024.
        /// </summary>
        Color32[] atlasColors;
        Color32[] placeholderColors;

        Texture2D placeholder;

        int padding = 1;

        public AvatarAtlas(int size, Texture2D placeHolder)
        {
            atlas = new Texture2D(1024, 1024, TextureFormat.RGBA32, false);
            atlas.filterMode = FilterMode.Point;
            atlas.name = "AvatarAtlas_" + size + "x" + size;

            this.size = size;
            fullSize = size + padding;

            // Slot count per axis is the atlas edge divided by fullSize, rounded down; for size 64
            // that is 1024 / 65 = 15, giving 15 × 15 slots and an unused strip of 49 pixels at the
            // far edges.
            slices = new Slice[arrayWidth = (atlas.width / fullSize), arrayHeight = (atlas.height / fullSize)];

            for (int i = 0; i < arrayWidth; i++)
                for (int j = 0; j < arrayHeight; j++)
                    slices[i, j] = new Slice(new StyleRect(i * fullSize, j * fullSize,
                        i * fullSize + this.size, j * fullSize + this.size, SUnit.pixel));

            sliceByURL = new Dictionary<string, SlicePosition>();

            if (placeHolder != null)
            {
                // The placeholder is copied with index x + size * y, so it must match the slot
                // size exactly.
                if (placeHolder.width != size || placeHolder.height != size)
                    throw new System.Exception("Atlas placeholder size exception");

                placeholderColors = placeHolder.GetPixels32();
            }

            atlasColors = atlas.GetPixels32();

            // Only the CPU copy becomes transparent here; the texture itself is not updated until
            // the first SetPixels32 and Apply.
            for (int i = 0; i < atlasColors.Length; i++)
                atlasColors[i].a = 0;

            this.placeholder = placeHolder;
        }

        public void SetPlaceholder(TexturedRect dest)
        {
            dest.SetTexture(placeholder);
        }

        /// <summary>
        /// A null URL shows the shared placeholder texture directly and uses no slot.
        /// </summary>
        public void SetAvatar(string url, TexturedRect dest)
        {
            if (url == null)
            {
                SetPlaceholder(dest);
                return;
            }

            // A hit does not refresh usedTime, so eviction order follows when a URL was assigned,
            // not when it was last shown.
            if (sliceByURL.ContainsKey(url))
            {
                SlicePosition pos = sliceByURL[url];
                // Vertical bounds are measured back from 1024 rather than from the pixel row; for
                // slot (2, 3) with size 64 the rect spans x 130 to 194 and y 765 to 829.
                dest.SetTexture(atlas, new StyleRect(pos.x * fullSize, 1024 - (pos.y * fullSize + size),
                    pos.x * fullSize + size, 1024 - pos.y * fullSize, SUnit.pixel));
            }
            else
            {
                //Поиск целевого слота

                SlicePosition targetPosition = new SlicePosition();
                bool targetFinded = false;

                // Column-by-column scan: the first unlocked unused slot wins and ends the search;
                // otherwise the unlocked slot with the smallest usedTime is kept. Starting
                // minUseTime at the current time lets any slot assigned earlier qualify.
                float minUseTime = Time.realtimeSinceStartup;

                for (int i = 0; i < arrayWidth; i++)
                {
                    if (targetFinded) break;

                    for (int j = 0; j < arrayHeight; j++)
                    {
                        Slice slice = slices[i, j];

                        if (slice.locked) continue;

                        if (!slice.used)
                        {
                            targetPosition = new SlicePosition(i, j);
                            targetFinded = true;

                            break;
                        }
                        else if (minUseTime > slice.usedTime)
                        {
                            minUseTime = slice.usedTime;
                            targetPosition = new SlicePosition(i, j);
                        }
                    }
                }

                //Закрашиваем окно плейсхолдерами
                sliceByURL[url] = targetPosition;
                Slice s = slices[targetPosition.x, targetPosition.y];

                // The evicted URL loses its mapping, so a later request for it takes a new slot
                // and downloads again.
                if (s.url != null) sliceByURL.Remove(s.url);

                s.used = true; s.usedTime = Time.realtimeSinceStartup; s.url = url;
                // Slice is a struct, so the changed copy must be stored back into the array.
                slices[targetPosition.x, targetPosition.y] = s;

                // Without a placeholder the slot keeps its previous pixels until the download
                // completes.
                if (placeholderColors != null)
                {
                    int tx = targetPosition.x * fullSize;
                    int ty = targetPosition.y * fullSize;

                    for (int x = 0; x < size; x++)
                        for (int y = 0; y < size; y++)
                            atlasColors[tx + x + (ty + y) * 1024] = placeholderColors[x + size * y];

                    atlas.SetPixels32(atlasColors);
                    atlas.Apply();
                }

                dest.SetTexture(atlas, new StyleRect(targetPosition.x * fullSize, 1024 - (
                    targetPosition.y * fullSize + size),
                    targetPosition.x * fullSize + size, 1024 - targetPosition.y * fullSize, SUnit.pixel));


                // URLs containing .gif keep the placeholder in their slot and are never
                // downloaded, but they still hold the slot.
                if (url.IndexOf(".gif") != -1)                    //Если GIF картинка - не грузим
                    return;

                new LanteTra.Net.Request.Texture(url, (texture) =>  //Текстура успешно загрузилась
                {
                    int tx = targetPosition.x * fullSize;
                    int ty = targetPosition.y * fullSize;
                    // The slot may have been given to another URL while this download was in
                    // flight; writing now would overwrite the newer avatar.
                    if (slices[targetPosition.x, targetPosition.y].url != url) return;
                    Color32[] cols = texture.GetPixels32();

                    for (int x = 0; x < size; x++)
                        for (int y = 0; y < size; y++)
                        {
                            int pos = tx + x + (ty + y) * 1024;
                            Color32 old = atlasColors[pos];
                            // Nearest-neighbour scaling to the slot size: target pixel (x, y)
                            // reads source column x * width / size and row y * height / size, so a
                            // 128-pixel source in a 64 slot reads every second pixel.
                            Color32 n = cols[(x * texture.width / size) + (texture.width) * (y * texture.height / size)];

                            // With a placeholder, its alpha is kept as the avatar's shape;
                            // otherwise the downloaded alpha is used.
                            atlasColors[pos] = new Color32(n.r, n.g, n.b, placeholderColors != null ? old.a : n.a);
                        }

                    atlas.SetPixels32(atlasColors);
                    atlas.Apply();
                });
            }
        }
    }
}
