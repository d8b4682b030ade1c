using UnityEngine;

namespace LanteTra.UI
{
	/// <summary>
	/// Элемент с системами частиц из префаба (префаб задает наследник в InitGO)
	/// </summary>
	public class Particles : Element
	{
		readonly ParticleSystem[] systems;

		public Particles()
		{
			// Systems and material are gathered once. The game object must already exist through
			// InitGO.
			systems = gameObject.GetComponentsInChildren<ParticleSystem>();
			var renderers = gameObject.GetComponentsInChildren<Renderer>();
			if (renderers.Length > 0)
			{
				// The first renderer's material is used shared, not copied.
				material = renderers[0].sharedMaterial;
				materialIsShared = true;
			}
		}

		float ToPixels(Unit unit)
		{
			// Screen-height units become pixels: 0.02 on a 1080 screen gives 21.6.
			return unit.type == SUnit.screenHeight ? unit.value * owner.screenHeight : unit.value;
		}

		public Particles SetParticleSize(Unit size)
		{
			foreach (var ps in systems) ps.startSize = ToPixels(size);
			return this;
		}

		public Particles SetParticleSpeed(Unit speed)
		{
			foreach (var ps in systems) ps.startSpeed = ToPixels(speed);
			return this;
		}

		public Particles Stop()
		{
			foreach (var ps in systems) ps.Stop();
			return this;
		}

		public Particles Emit(int count)
		{
			foreach (var ps in systems) ps.Emit(count);
			return this;
		}

		/// <summary>
		/// Частицы живут своей жизнью lifeTime секунд после удаления элемента
		/// </summary>
		public Element DetachParticles(float lifeTime)
		{
			// The object is kept before detaching, so the timer can still destroy it after
			// lifeTime seconds.
			var go = gameObject;
			cashedObject.DetachObject();
			new Timer(lifeTime, () => UnityEngine.Object.Destroy(go), "detached particles");
			return this;
		}
	}
}
