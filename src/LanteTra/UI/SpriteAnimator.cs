using UnityEngine;

namespace LanteTra.UI
{
	public enum SpriteAnimatorLoopMode
	{
		loop,
		pingPong
	}

	public enum ApriteAnimatorAffect
	{
		texture,
		size
	}

	/// <summary>
	/// Покадровая анимация: кадры одного размера лежат в текстуре строками слева направо, сверху вниз
	/// </summary>
	public class SpriteClip
	{
		public readonly int firstFrame;
		public readonly int lastFrame;
		public readonly float frameTime;
		public readonly Texture texture;
		public readonly Vector2 frameSize; //в пикселях текстуры
		public readonly Unit width;
		public readonly Unit height;

		public SpriteClip(int firstFrame, int lastFrame, float frameTime, Texture texture, Vector2 frameSize, Unit width = default(Unit), Unit height = default(Unit))
		{
			this.firstFrame = firstFrame;
			this.lastFrame = lastFrame;
			this.frameTime = frameTime;
			this.texture = texture;
			this.frameSize = frameSize;
			this.width = width.value > 0 ? width : new Unit(frameSize.x);
			this.height = height.value > 0 ? height : new Unit(frameSize.y);
		}

		/// <summary>
		/// Both ends are included: frames 3..7 give 5.
		/// </summary>
		public int frameCount { get { return lastFrame - firstFrame + 1; } }
	}

	public class SpriteAnimator
	{
		readonly TexturedRect target;
		public SpriteClip clip;
		public SpriteAnimatorLoopMode loopMode;
		public int loopCount; //0 - бесконечно
		ApriteAnimatorAffect affect;

		bool playing;
		float time;
		int frame; //кадр клипа от 0

		public SpriteAnimator(TexturedRect target)
		{
			this.target = target;
		}

		public bool isPlaying { get { return playing; } }

		public SpriteAnimator SetAffect(ApriteAnimatorAffect affect)
		{
			this.affect = affect;
			return this;
		}

		public SpriteAnimator SetLoopMode(SpriteAnimatorLoopMode mode)
		{
			loopMode = mode;
			return this;
		}

		public SpriteAnimator Play(int fromFrame = 0)
		{
			frame = fromFrame;
			// The clock is moved to match the start frame, so timing goes on from there.
			time = fromFrame * clip.frameTime;
			playing = true;
			Sample();
			return this;
		}

		public SpriteAnimator Stop()
		{
			playing = false;
			return this;
		}

		/// <summary>
		/// Выставить текущий кадр на элемент
		/// </summary>
		public SpriteAnimator Sample()
		{
			var tex = clip.texture;
			// There is always at least one column. With a 512-wide texture and 128-wide frames
			// there are 4 columns, so index 5 starts at (128, 128).
			var columns = System.Math.Max(1, (int)(tex.width / clip.frameSize.x));
			var index = clip.firstFrame + frame;
			var p0 = new Vector2(index % columns * clip.frameSize.x, index / columns * clip.frameSize.y);
			target.SetTexture(tex, p0, p0 + clip.frameSize, SUnit.pixel);
			if (affect == ApriteAnimatorAffect.size)
			{
				target.width = clip.width;
				target.height = clip.height;
			}
			return this;
		}

		public void Update()
		{
			// Without a clip Update does nothing, but Play and Sample need one.
			if (!playing || clip == null) return;
			time += Time.deltaTime;
			var count = clip.frameCount;
			// Ping-pong does not repeat the end frames. With 4 frames the order is 0,1,2,3,2,1, a
			// period of 6; a single frame gives a period of 1.
			var period = loopMode == SpriteAnimatorLoopMode.pingPong ? System.Math.Max(1, count * 2 - 2) : count;
			var step = (int)(time / clip.frameTime);
			int newFrame;
			// After loopCount periods the animation stops on frame 0 for ping-pong and on the last
			// frame for loop.
			if (loopCount > 0 && step >= period * loopCount)
			{
				playing = false;
				newFrame = loopMode == SpriteAnimatorLoopMode.pingPong ? 0 : count - 1;
			}
			else
			{
				newFrame = step % period;
				// The return half is mapped back: step 4 of a period of 6 gives frame 2.
				if (newFrame >= count) newFrame = period - newFrame;
			}
			// Frames are sampled only when they change, and always on the final stop.
			if (newFrame == frame && playing) return;
			frame = newFrame;
			Sample();
		}
	}
}
