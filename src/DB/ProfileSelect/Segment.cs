/*
 * Static registry of road segment types, each with a length and weighted transitions to other
 * segments, forming a Markov chain. Init must run before GetInitSegment or GetNext, because both
 * look segments up in the registry; Release empties it. GetNext picks a follow-up segment at
 * random in proportion to the transition weights, and GetInitSegment picks a starting segment
 * uniformly.
 */
using UnityEngine;
using System.Collections.Generic;
using LanteTra;

namespace DB.ProfileSelect
{
    public class Segment
    {
        private readonly Transition[] transitions;

        public readonly SegmentID id;
        public readonly float length;

        private readonly float totalTransactionWeight;

        private Segment(SegmentID id, float length, params Transition[] transitions)
        {
            this.id = id;
            this.transitions = transitions;
            this.length = length;


            //
            //суммарный вес тременденций
            //

            float totalWeight = 0;
            // With an empty transition list the total is zero, and GetNext falls through to
            // transitions[0], which throws for an empty array.
            foreach(var t in transitions)
                totalWeight += t.weight;

            this.totalTransactionWeight = totalWeight;
        }

        public Segment GetNext()
        {
            // Example from test_segment, with weights 1 and 0.2 and a total of 1.2: Random.value
            // 0.5 gives 0.599, which is negative after subtracting 1, so the result is
            // test_segment_2. Random.value 0.95 gives 1.139, which is 0.139 and then -0.061, so
            // the result is test_segment. The 0.001 bias lets even Random.value 1 reach the last
            // transition.
            float select = UnityEngine.Random.value * totalTransactionWeight - 0.001f;
    
            foreach(var t in transitions)
            {
                select -= t.weight;
                if(select <= 0)
                    return Get(t.target);
            }

            // Fallback if select is still positive after every weight has been subtracted.
            return Get(transitions[0].target);
        }

        private struct Transition
        {
            public readonly SegmentID target;
            public readonly float weight;

            public Transition(SegmentID target, float weight)
            {
                this.target = target;
                this.weight = weight;
            }
        }


        static Dictionary<SegmentID, Segment> availableSegments;

        public static void Init()
        {
            // Each call builds a fresh dictionary; Add throws if the same id is registered twice.
            availableSegments = new Dictionary<SegmentID, Segment>(50);

            Add(SegmentID.test_segment, 16.508f,
                new Transition(SegmentID.test_segment_2, 1f),
                new Transition(SegmentID.test_segment, 0.2f)
                );

            Add(SegmentID.test_segment_2, 16.508f,
                new Transition(SegmentID.test_segment_2, 0.2f),
                new Transition(SegmentID.test_segment, 1f)
            );
        }

        public static void Release()
        {
            availableSegments.Clear();
            availableSegments = null;
        }

        private static Segment Get(SegmentID id)
        {
            // When Init has not run, or Release has, the dictionary is null and this lookup throws
            // NullReferenceException.
            if (!availableSegments.ContainsKey(id))
                throw new System.Exception("Segment not found " + id);

            return availableSegments[id];
        }

        public static Segment GetInitSegment()
        {
            //
            // Начальный сегмент: случайный выбор одного из основных сегментов.
            //

            SegmentID[] allowedSegments = new SegmentID[]
            {
                SegmentID.test_segment, SegmentID.test_segment_2
            };

            // Random.Range with ints excludes the upper bound, so the index is 0 or 1.
            return Get(allowedSegments[Random.Range(0, allowedSegments.Length)]);

        }

        private static void Add(SegmentID id, float length, params Transition[] transitions)
        {
            var sg = new Segment(id, length, transitions);
            availableSegments.Add(sg.id, sg);
        }
    }
}
