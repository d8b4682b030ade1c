/*
 * Reads a bundled list of asset bundles and queues those that are not yet stored and are allowed
 * by the current tags. It then downloads them one at a time and reports byte progress. Init must
 * run before SetTag and BeginCheck, since it creates the queue and the tag set. BeginCheck fills
 * the queue and starts the chain; each successful download calls DownloadNextElement again from
 * its callback, and an error popup's retry repeats the current pair. The static fields pair and
 * the byte totals feed OnDownloadProgressChanged, and onComplite fires once the queue is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using DB.GUI.Popup;
using LanteTra.Net;
using LanteTra.Net.Request;

namespace LanteTra
{
    /// <summary>
    /// Класс загружает бандлы, которые нужны для работы приложения
    /// </summary>
    public static class ChachChecker
    {
        static Queue<Pair> loadPairs;

        static int totalDownloadNeed;
        static int totalDownloadComplited;

        static Action<Status> onDownloadProgress;
        static Action<bool> onComplite;

        static HashSet<string> tags; //Теги текущего города (Chomp, Tanks, ...)

        public static void Init()
        {
            loadPairs = new Queue<Pair>(600);
            tags = new HashSet<string>();
        }

        public static void SetTag(string tag)
        {
            if (!tags.Contains(tag))
                tags.Add(tag);
        }

        /// <summary>
        /// Every non-empty entry of the comma-separated list must be a set tag; empty entries from
        /// doubled or trailing commas are ignored, so "a,,b" needs both a and b.
        /// </summary>
        static bool CheckTags(string tagsString)
        {
            string[] tags = tagsString.Split(',');

            foreach (var tag in tags)
            {
                if (string.IsNullOrEmpty(tag)) continue;
                if (!ChachChecker.tags.Contains(tag)) return false;
            }

            return true;
        }

        public static void BeginCheck(string listFilePath, Action<Status> onDownloadProgress, Action<bool> onComplite)//Шаг 1
        {
            ChachChecker.onDownloadProgress = onDownloadProgress;
            ChachChecker.onComplite = onComplite;

            // Each non-empty line is name;version;size;tags split on ';'. A line with fewer than
            // four fields throws on data[3], and a non-numeric version or size throws in
            // int.Parse.
            string loadText = Resources.Load<TextAsset>(listFilePath).text;
            string[] loadElements = loadText.Split('\n');

            totalDownloadNeed = 0; totalDownloadComplited = 0;
            bool allPresent = true; //Все файлы уже имеется в хранилище

            for (int i = 0; i < loadElements.Length; i++)
            {
                if (String.IsNullOrEmpty(loadElements[i]))
                    continue;//Пустая линия

                string[] data = loadElements[i].Split(';');

                // Name and version go to Asset.AddAssetInBase first; tags and size are examined
                // only when it returns false.
                if (Asset.AddAssetInBase(data[0], int.Parse(data[1])))
                    continue; //Есть в хранилище

                //Проверка по тегам
                string tags = data[3];

                if (!string.IsNullOrEmpty(tags) && !CheckTags(tags))
                    continue; //Город запрещен

                Pair pair = new Pair(data[0], int.Parse(data[1]), int.Parse(data[2]));
                // totalDownloadNeed sums the sizes of queued entries only, and serves as the
                // denominator for overall progress.
                totalDownloadNeed += pair.size;

                loadPairs.Enqueue(pair);
                allPresent = false;
            }

            // When nothing is queued, the callback fires synchronously with true and no download
            // starts.
            if (allPresent)
                onComplite(true); //Все в хранилище
            else
                DownloadNextElement();
        }


        static Pair pair;
        static bool hasUnloadedElements = false;
        /// <summary>
        /// repeat true retries the current pair without dequeuing and skips the empty-queue check,
        /// so a failed last element is retried before completion.
        /// </summary>
        private static void DownloadNextElement(bool repeat = false)
        {
            if (loadPairs.Count == 0 && !repeat)
            {
                onComplite(!hasUnloadedElements);
                return;
            }

            if (!repeat)
                pair = loadPairs.Dequeue();

            Asset.Get(pair.name, (asset) =>
            {
                if (asset != null)
                {
                    // The loaded bundle is unloaded together with its loaded objects and destroyed
                    // before the next download starts.
                    asset.Unload(true);
                    UnityEngine.Object.Destroy(asset);

                    totalDownloadComplited += pair.size;
                    DownloadNextElement();
                }
                else
                {
                    // On failure the chain stops until the popup's retry callback runs; the URL
                    // and error come from the request manager's processed request.
                    var popup = new AssetsLoadingError(RequestManager.processedRequest.GetUrl(),
                        RequestManager.processedRequest.GetError(),
                        () =>
                        {
                            DownloadNextElement(true); //Повторяем запрос еще раз
                        });
                }
            }, false, (r) =>
            {
                OnDownloadProgressChanged(r.progress);
            }, AssetLoadingErrorReporting.parseError, false);
        }

        static void OnDownloadProgressChanged(float currentProgress)
        {
            Status status = new Status();

            status.currentDownloadNeed = pair.size;
            // Current bytes are estimated from the fraction, e.g. size 2000 at progress 0.25 gives
            // 500, and the total adds that to the completed bytes.
            status.currentDownoadedBytes = (int)(pair.size * currentProgress);
            status.totalDownloadNeed = totalDownloadNeed;
            status.totalDownoadedBytes = totalDownloadComplited + status.currentDownoadedBytes;

            onDownloadProgress(status);
        }

        public struct Status
        {
            public int currentDownoadedBytes;
            public int currentDownloadNeed;

            public int totalDownoadedBytes;
            public int totalDownloadNeed;
        }

        struct Pair
        {
            public string name;
            public int version;
            public int size;

            public Pair(string name, int version, int size)
            {
                this.name = name;
                this.version = version;
                this.size = size;
            }
        }
    }
}
