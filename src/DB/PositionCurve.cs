/*
 * Plays back a keyframed 3D path. Frames are kept in index order and split the path into segments,
 * each sampled as a straight line or a cubic Bezier, and named events fire as playback passes
 * them. Callers build the curve with the Add methods or ParseJSON, set playbackTime to seek, then
 * call Update with elapsed time, Sample to get a position and direction, and CheckEvents to raise
 * the events that have been reached. Seeking, Update and Sample share the current segment, its two
 * frames and its length, so Sample reads whatever segment the last seek or Update chose. Smooth
 * segments need CalcLinearKoefs run after their frames change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanteTra.Math;
using LanteTra.Common;

namespace DB
{
	public class PositionCurve
	{
		public PositionEvent[] events;
		public PositionCurveKey[] frames;
		private int _framesCount;
		private int _eventsCount;

		public event Action<string> eventProcessing;

		private float _playbackTime;
		private int currentSegment;
		private float segmentLength;
		private PositionCurveKey currentFrame, nextFrame;
		private bool playbackComplited; 

		public PositionValue lastSample;
		public float lastFramesProgress;

		public Transform relativeTransform;
		public Vector3 relativeOffset;

		private int currentEventIndex;

		public PositionCurve(int capacity)
		{
			frames = new PositionCurveKey[capacity + 1];
		}

		public float playbackTime 
		{
			get => _playbackTime;
			set 
			{
				// Picks the first segment whose end frame is at or after the requested time. For
				// frames at times 0, 1 and 2 and a value of 1.5, that is segment 1. Past the last
				// frame the time is clamped to it, and the last frame becomes a one-frame segment.
				// Each seek fires the chosen frame's eventLabel through ChangeSegment. With no
				// frames the index used is -1, so at least one frame is required.
				for(int s = 0; s < _framesCount - 1; s++)
				{
					var A = frames[s + 1];
					if(A.time >= value)
					{
						_playbackTime = value;
						ChangeSegment(s);
						return;
					}
				}
				ChangeSegment(_framesCount - 1);
				_playbackTime = frames[_framesCount - 1].time;
			}
		}
		public int framesCount => _framesCount;

		public void AddFrameToEnd(PositionCurveKey frame)
		{
			// Grows by one plus 10 percent of the current length, truncated: 10 slots become 12,
			// and 3 slots become 4.
			if(_framesCount >= frames.Length) SetFramesLength(frames.Length + 1 + (int)(frames.Length * 0.1f));

			frames[_framesCount] = frame;
			_framesCount++;
		}

		public void RemoveFrame(int index)
		{
			// Later frames shift down one place. The vacated last slot keeps its old copy but lies
			// beyond the count. Nothing checks that index is below the count.
			_framesCount--;
			for(int s = index; s < _framesCount; s++)
			{
				frames[s] = frames[s + 1];
			}
		}

		public void AddFrame(PositionCurveKey frame)
		{
			if(_framesCount >= frames.Length) SetFramesLength(frames.Length + 1 + (int)(frames.Length * 0.1f));
			// Time is derived from the frame index at 30 indices per time unit, overwriting
			// whatever time the frame carried.
			frame.time = frame.index/30f;

			// Inserts before the first frame with a strictly larger index, so a frame whose index
			// is already present goes after the existing ones. Linear coefficients are not
			// recalculated here.
			for(int s = 0; s < _framesCount; s++)
			{
				if(frames[s].index > frame.index)
				{
					Debug.Log("Вставляем ключ на место " + s);
					for(int i = _framesCount; i > s; i--)
					{
						frames[i] = frames[i-1];
					}
					frames[s] = frame;
					_framesCount++;
					return;
				}
			}

			AddFrameToEnd(frame);
		}

		private void SetFramesLength(int newLength)
		{
			// Copies every old slot, so newLength must not be smaller than the current length.
			var n = new PositionCurveKey[newLength];
			for(int s = 0; s < frames.Length; s++)
			{
				n[s] = frames[s];
			}

			frames = n;
		}

		public void AddEventToEnd(PositionEvent evnt)
		{
			if(events == null)
				events = new PositionEvent[5];

			if(_eventsCount >= events.Length) SetEventsCapacity(events.Length + 1 + (int)(events.Length * 0.1f));

			events[_eventsCount] = evnt;
			_eventsCount++;
		}

		public void AddEvent(PositionEvent evnt)
		{
			if(events == null)
				events = new PositionEvent[5];

			// Same growth rule as for frames; the array is first created with five slots.
			if(_eventsCount >= events.Length) SetEventsCapacity(events.Length + 1 + (int)(events.Length * 0.1f));

			// Keeps events ordered by time, which CheckEvents depends on because it stops at the
			// first event not yet reached. Equal times keep insertion order.
			for(int s = 0; s < _eventsCount; s++)
			{
				if(events[s].time > evnt.time)
				{
					Debug.Log("Вставляем ключ на место " + s);
					for(int i = _eventsCount; i > s; i--)
					{
						events[i] = events[i-1];
					}
					events[s] = evnt;
					_eventsCount++;
					return;
				}
			}

			AddEventToEnd(evnt);
		}
		private void SetEventsCapacity(int capacity)
		{
			if(events == null)
			{
				events = new PositionEvent[capacity];
			}
			else
			{
				var n = new PositionEvent[capacity];
				for(int s = 0; s < events.Length; s++)
				{
					n[s] = events[s];
				}

				events = n;
			}
		}

		public void Update(float dT)
		{
			// Advances at most one segment per call, even if dT spans several frames. On the last
			// segment nextFrame is the same frame, so reaching its time marks playback complete
			// instead.
			_playbackTime += dT;
			if(_playbackTime >= nextFrame.time)
			{
				if(currentSegment < _framesCount-1)
				ChangeSegment(currentSegment + 1);
				else
				playbackComplited = true;
			}
		}

		/// <summary>
		/// Меняет сегмент анимации и вызывает событие в начале нового сегмента (если таковое есть) 
		/// </summary>
		private void ChangeSegment(int segment)
		{
			// The last frame gets a segment of its own with length 99, so Sample's fraction grows
			// only by elapsed time over 99, and both ends of the segment are that frame.
			if(segment == framesCount-1)
			{
				currentFrame = nextFrame = frames[segment];
				segmentLength = 99;
			}
			else
			{
				currentFrame = frames[segment];
				nextFrame = frames[segment + 1];
				segmentLength = nextFrame.time - currentFrame.time;
			}

			// currentSegment is updated only after the label callback, so a handler still sees the
			// previous segment.
			if(currentFrame.eventLabel != null && eventProcessing != null) eventProcessing(currentFrame.eventLabel);
			currentSegment = segment;
		}


		/// <summary>
		/// A single scratch table of 61 cumulative arc-length fractions, shared by all curves and
		/// refilled by each CalcLinearKoefs call.
		/// </summary>
		static float[] segmentProgress;
		/// <summary>
		/// Семплит кривую. Внутренний таймер должен быть приведен к нужному положению каждый семпл. (либо каждый ход)
		/// </summary>
		/// <param name="dT">Время, прошедшее с прошлого семпла</param>
		public PositionValue Sample(float dT = 1)
		{
			// Fraction of time elapsed in the current segment. GetHermit turns it into eased
			// progress, and lastFramesProgress adds the segment number, so halfway through segment
			// 2 gives 2.5. Event times are compared against this value, which counts segments
			// rather than time.
			float i = (_playbackTime - currentFrame.time)/segmentLength;
			lastSample = PositionValue.GetHermit(currentFrame, nextFrame, i, out float prog);
			lastFramesProgress = prog + currentSegment;

			
			// Relative frames are mapped from relativeTransform's local space into world space,
			// and left as they are when no transform is set. Other frames are only shifted by
			// relativeOffset.
			if(currentFrame.relative)
			{
				if(relativeTransform != null)
				{
					lastSample.position = relativeTransform.TransformPoint(lastSample.position);
					lastSample.direction = relativeTransform.TransformDirection(lastSample.direction);
				}
			}
			else
			{
				lastSample.position += relativeOffset;
			}
			return lastSample;
		}

		/// <summary>
		/// Проверяет, прошли ли события, и вызывает их
		/// </summary>
		public void CheckEvents()
		{
			// Once playback is complete, this completion label is sent on every call.
			if(playbackComplited && eventProcessing != null) eventProcessing("__complite__");
			if(events != null)
			while(currentEventIndex < _eventsCount)
			{
				// Events fire in stored order until one lies beyond lastFramesProgress.
				// currentEventIndex only moves forward, so seeking back does not fire passed
				// events again.
				var e = events[currentEventIndex];
				if(e.time <= lastFramesProgress)
				{
					if(eventProcessing != null) eventProcessing(e.name);
					currentEventIndex++;
				} 
				else break;
			}
		}

		public void ToJSON(System.Text.StringBuilder stream)
		{
			// Writes frames and events as two JSON arrays. Only the used slots are written, and a
			// curve with no events gives an empty array.
			stream.Append("{");
				stream.Append("\"frames\":[");
				for(int s = 0; s < _framesCount; s++)
				{
					if(s != 0) stream.Append(',');
					frames[s].ToJSON(stream);
				}
				stream.Append("]");

				stream.Append(",\"events\":[");
				for(int s = 0; s < _eventsCount; s++)
				{
					if(s != 0) stream.Append(',');
					events[s].ToJSON(stream);
				}
				stream.Append("]");
			stream.Append("}");
		}

		public static PositionCurve ParseJSON(Dictionary<string, object> root)
		{
			var frames = root.GetArray("frames", -1);
			var events = root.GetArray("events", -1);
			// Frames are required; events are optional.
			if(frames == null) throw new Exception("Frames is null");

			var curve = new PositionCurve(frames.Count);
			// Frames are taken in file order without sorting, and each time is recomputed from its
			// index.
			for (int s = 0; s < frames.Count; s++)
			{
				curve.frames[s] = PositionCurveKey.ParseJSON(frames.GetJSON(s, null) );
				curve.frames[s].time = curve.frames[s].index/30f;
			}
			curve._framesCount = frames.Count;
			curve.CalcLinearKoefs();

			// Seeks to the start after the smoothing tables exist, selecting segment 0. No handler
			// can be subscribed to the new curve yet, so the first frame's label is not delivered
			// here.
			curve.playbackTime = 0;
			if(events != null)
			{
				// Since events is still null, this allocates exactly events.Count slots.
				curve.SetEventsCapacity(events.Count);
				for (int s = 0; s < events.Count; s++)
				{
					curve.events[s] = PositionEvent.ParseJSON(events.GetJSON(s, null) );
				}
				curve._eventsCount = events.Count;
			}
			return curve;
		}

		public void CalcLinearKoefs()
		{
			for(int s = 0; s < _framesCount-1; s++)
			{
				CalcLinearKoefs(s);
			}
		}

		/// <summary>
		/// Builds a lookup table that lets a smooth segment be sampled at even speed along its
		/// Bezier. The curve is measured at 60 steps of t, summing chord lengths into cumulative
		/// fractions of the total. For each of 20 even targets s/21, the first sample at or past
		/// the target is found, and t is interpolated between it and the previous sample. For a
		/// curve of uniform speed, target 1/21 falls between samples 2 and 3 and gives t ≈ 0.0476,
		/// stored as 195 out of 4096. Non-smooth segments are skipped.
		/// </summary>
		public void CalcLinearKoefs(int frameIndex)
		{
			var a = frames[frameIndex];
			var b = frames[frameIndex + 1];
			if(!a.smooth) return;

			if(segmentProgress == null) segmentProgress = new float[61];
			Vector3 prev = a.position;
			float length = 0;
			for(var s = 1; s <= 59; s++)
			{
				float t = s * 1/60f;
				var p = Interpolation.BezierCubic(a.position, a.position + a.handleOut, b.position + b.handleIn, b.position, t);
				length += (p-prev).magnitude;
				prev = p;
				segmentProgress[s] = length;
			}
			length += (b.position-prev).magnitude;
			segmentProgress[0] = 0;
			segmentProgress[60] = length;
			for(int s = 0; s < segmentProgress.Length; s++) segmentProgress[s] /= length;

			// offset lets each search start where the last one stopped, since targets increase and
			// the fractions never decrease.
			int offset = 1;
			for(int s = 1; s <= 20; s++)
			{
				float cur = s/21f;
				for(int i = offset; i <= 60; i++)
				{
					float ccur = segmentProgress[i];
					if(ccur >= cur)
					{
						float prevProgress = segmentProgress[i-1];

						float what = (((cur-prevProgress)/(ccur-prevProgress))+i-1) * 1/60f;
						offset = i;
						if(what > 1) what = 1;

						a.SetLeniarData(s, (uint)(what * 4096 + 0.5f));

						break;
					}
				}
			}

			// a is a copy of the struct, so the packed table must be written back into the array.
			frames[frameIndex] = a;
		}
	}
}
