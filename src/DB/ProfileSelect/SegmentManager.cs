/*
 * Streams road segments along z in the profile-selection scene, using a ring of 50 reusable
 * SegmentData slots. The constructor runs Segment.Init and places a starting segment at z 0. Each
 * Update moves every placed segment back by velocity times frame time, then keeps appending
 * segments chosen by Segment.GetNext until the next free position reaches 100. A segment that
 * passes -100 destroys its object, and Remove destroys all of them. currentOffset, the z where the
 * next segment starts, moves with the segments so that new ones join end to end.
 */
using UnityEngine;
using System.Collections.Generic;
using LanteTra;

namespace DB.ProfileSelect
{
    public class SegmentManager
    {
        private SegmentData[] segmentsData;

        // "интегральный" счетчик - индекс сегментов в непрерывном режиме их
        // добавления. Индексом реального сегмента будет остаток от деления на количество
        // реально созданных экземпляров сегментов - segmentsData.Length
        private int linearSegmentIndex;

        private Segment lastSegment;

        private Environments.ProfileSelect selectEnv;
        public SegmentManager(Environments.ProfileSelect selectEnv)
        {
            this.selectEnv = selectEnv;

            Segment.Init();

            //
            // Создаем пул сегментов с помощью которой будет будет реализовано дискретность
            // создания и удаления сегментов дороги
            //

            segmentsData = new SegmentData[50]; 
            for (int idx = 0; idx < segmentsData.Length; idx++)
            {
                segmentsData[idx] = new SegmentData();
            }

            //
            // На первой стадии создаем начальный сегмент, чтобы
            // использовать ее впоследзии для генерации следующего
            // сегмента.
            //
            lastSegment = Segment.GetInitSegment();

            CreateSegment(lastSegment);
        }

        //
        // Функция создает сегмент с индексом linearSegmentIndex
        //
        private void CreateSegment(Segment segment)
        {

            // Example: the 53rd placement, linearSegmentIndex 52, uses slot 52 % 50 = 2.
            int segmentIndex = linearSegmentIndex % segmentsData.Length;

            //
            // Сегментные данные.
            //
            var sgData = segmentsData[segmentIndex];
            sgData.SetSegment(segment, currentOffset);
            linearSegmentIndex++;

            // 
            // Длина сегмента - выясняем смещение для следующего сегмента...
            //
            currentOffset += segment.length;

        }



        private double currentOffset;
        private float offset;

        public void Update()
        {
            // Distance the road moves this frame; the same value shifts every slot and
            // currentOffset.
            float benis = Time.deltaTime * selectEnv.velocity;
            for(int idx = 0; idx < segmentsData.Length; idx++)
            {
                var sd = segmentsData[idx];
                sd.Offset(benis);
            }

            currentOffset -= benis;

            // With 16.508-long segments and currentOffset starting at 16.508, the first Update
            // adds six more and stops near 115.556, ignoring this frame's movement; the previous
            // end, 99.048, is still below 100.
            while (currentOffset < 100)
            {
                lastSegment = lastSegment.GetNext();
                CreateSegment(lastSegment);
            }
        }

        public void Remove()
        {
            for(int idx = 0; idx < segmentsData.Length; idx++)
            {
                segmentsData[idx].Remove();
            }
        }

        private class SegmentData
        {
            private GameObject gameObject;
            private Transform transform;

            private double offset;

            public void SetSegment(Segment segment, double offset)
            {
                this.offset = offset;

                // The bundle callback may run after this method returns, and until it does
                // transform is null and Offset skips the slot. The object is placed at the offset
                // passed here, and the prefab name is built from the segment id's integer value.
                LanteTra.BundleManager.GetBundle("roadSegments", b =>
                {
                    gameObject = Object.Instantiate<GameObject>(b.GetObject<GameObject>("semgent_" + (int)segment.id));
                    transform = gameObject.transform;
                    transform.position = new Vector3(0, 0, (float)offset);

                });
            }

            public void Offset(float move)
            {
                if (transform == null)
                    return;

                offset -= move;

                transform.position = new Vector3(0, 0, (float)offset); 

                // An object more than 100 units behind the origin is destroyed, and the slot keeps
                // its offset until it is reused.
                if(offset < -100)
                {
                    Remove();
                }
            }

            public void Remove()
            {
                // Repeated calls do nothing once the object is gone.
                if (gameObject == null)
                    return;

                Object.Destroy(gameObject);

                gameObject = null;
                transform = null;

            }
        }
    }
}
