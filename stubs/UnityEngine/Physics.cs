// Stand-in for the Unity engine: plain physics. Bodies take forces at the next fixed step, drag slows
// them and velocity moves them; overlapping boxes get OnCollisionEnter and then OnCollisionStay. There
// is no push-back.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Bodies here get no gravity, unlike Unity, where a Rigidbody falls under gravity unless
	/// useGravity is turned off.
	/// </summary>
	public class Rigidbody : Component
	{
		[SerializeField] float m_Mass = 1;
		[SerializeField] float m_Drag;
		Vector3 velocity_;
		Vector3 force;

		public float drag { get { return m_Drag; } set { m_Drag = value; } }
		public Vector3 velocity { get { Check(); return velocity_; } set { Check(); velocity_ = value; } }

		public void AddForce(Vector3 f) { Check(); force += f; }
		public void AddRelativeForce(Vector3 f) { Check(); force += go.transform_.WorldRotation * f; }

		internal void Step(float dt)
		{
			velocity_ += force * (dt / m_Mass);
			force = Vector3.zero;
			velocity_ *= Mathf.Max(0, 1 - m_Drag * dt);
			Transform t = go.transform_;
			t.position = t.WorldPosition + velocity_ * dt;
		}
	}

	/// <summary>A box of the given size around the object's position, scaled with it.</summary>
	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Vector3 m_Size = Vector3.one;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				Vector3 s = Vector3.Scale(m_Size, t.LossyScale);
				return new Bounds(t.WorldPosition, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

		/// <summary>The body this box moves with: on its own object or the nearest parent.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t is not null; t = t.parent_)
				{
					Rigidbody r = t.go.GetComponent<Rigidbody>();
					if (r is not null) return r;
				}
				return null;
			}
		}
	}

	public class Collision
	{
		public GameObject gameObject { get; internal set; }
		public Collider collider { get; internal set; }
	}

	public static class Physics
	{
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void Reset() { touching.Clear(); }

		internal static void Step(float dt)
		{
			List<Rigidbody> bodies = new List<Rigidbody>();
			List<Collider> colliders = new List<Collider>();
			foreach (GameObject g in Engine.AllObjects())
			{
				if (!g.ActiveInHierarchy) continue;
				bodies.AddRange(g.GetComponents<Rigidbody>());
				foreach (Collider c in g.GetComponents<Collider>())
				{
					if (c.enabled) colliders.Add(c);
				}
			}
			foreach (Rigidbody r in bodies) r.Step(dt);

			List<(Collider, Collider)> found = new List<(Collider, Collider)>();
			List<Rigidbody> attached = colliders.ConvertAll(c => c.attachedRigidbody);
			List<Bounds> boxes = colliders.ConvertAll(c => c.bounds);
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if (attached[i] is null && attached[j] is null) continue;
					if (attached[i] == attached[j]) continue;
					if (LayerMask.Ignored(a.go.layer, b.go.layer)) continue;
					if (!boxes[i].Intersects(boxes[j])) continue;
					found.Add((a, b));
				}
			}
			// Pairs that stop touching get no OnCollisionExit in this stub, unlike Unity, which
			// sends one.
			HashSet<(Collider, Collider)> before = touching;
			touching = new HashSet<(Collider, Collider)>(found);
			foreach ((Collider a, Collider b) in found)
			{
				string message = before.Contains((a, b)) ? "OnCollisionStay" : "OnCollisionEnter";
				Tell(a, b, message);
				Tell(b, a, message);
			}
		}

		/// <summary>Tells the scripts on the box's object, and on its body's object, what it touched.</summary>
		static void Tell(Collider self, Collider other, string message)
		{
			if (self.destroyed || other.destroyed) return;
			Collision c = new Collision { gameObject = other.go, collider = other };
			List<GameObject> targets = new List<GameObject> { self.go };
			Rigidbody body = self.attachedRigidbody;
			if (body is not null && body.go != self.go) targets.Add(body.go);
			foreach (GameObject g in targets)
			{
				foreach (MonoBehaviour m in g.GetComponents<MonoBehaviour>())
				{
					// Disabled scripts get no collision message in this stub, unlike Unity, which
					// also sends collision events to disabled MonoBehaviours.
					if (m.Enabled && !m.destroyed) Engine.Send(m, message, c);
				}
			}
		}
	}
}
