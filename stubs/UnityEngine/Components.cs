// Stand-in for Unity's built-in components (audio, particles, light, renderer, rigidbody, GUI
// elements, camera, colliders, CharacterController) and the ray casts of Physics. Physics is not
// simulated: the host delivers collisions, and the ground of CharacterController is y = 0.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return Create(name, lengthSamples, channels, frequency, true, stream);
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		bool m_Playing;
		float m_StartTime;
		AudioClip m_PlayingClip;

		/// <summary>True from Play() until the clip's length has passed.</summary>
		public bool isPlaying
		{
			get { return m_Playing && m_PlayingClip != null && (loop || Time.time - m_StartTime < m_PlayingClip.length); }
		}

		public void Play()
		{
			m_Playing = clip != null;
			m_PlayingClip = clip;
			m_StartTime = Time.time;
		}

		public void PlayOneShot(AudioClip oneShot)
		{
			if (oneShot != null)
			{
				m_Playing = true;
				m_PlayingClip = oneShot;
				m_StartTime = Time.time;
			}
		}

		public void Stop()
		{
			m_Playing = false;
		}
	}

	public static class AudioListener
	{
		public static bool pause;
		public static float volume = 1f;
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
	}

	public sealed class Light : Behaviour
	{
		public float intensity = 1f;
		public float range = 10f;
		public Color color = Color.white;
	}

	public sealed class Rigidbody : Component
	{
		public bool freezeRotation;
		public bool useGravity = true;
		public float mass = 1f;
	}

	public sealed class ConstantForce : Behaviour
	{
		public Vector3 relativeForce;
	}

	public class GUIElement : Behaviour
	{
		public Color color = Color.gray;
	}

	public sealed class GUITexture : GUIElement
	{
		public Rect pixelInset;
	}

	public sealed class GUIText : GUIElement
	{
		public string text = "";
	}

	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;

		/// <summary>The enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled)
					{
						return c;
					}
				}
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		/// <summary>A perspective ray from the camera through a screen point (pixels, origin bottom left).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float aspect = (float)Screen.width / Screen.height;
			Vector3 local = new Vector3((2f * position.x / Screen.width - 1f) * tan * aspect, (2f * position.y / Screen.height - 1f) * tan, 1f);
			return new Ray(transform.position, transform.rotation * local);
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled = true;

		/// <summary>The collider's box in its own space.</summary>
		internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.one); } }

		/// <summary>Intersects the ray, taken into the collider's space, with its box.</summary>
		public virtual bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			hit = new RaycastHit();
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin);
			Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
			Bounds b = LocalBounds;
			float local;
			if (!b.IntersectRay(new Ray(o, d), out local))
			{
				return false;
			}
			Vector3 p = t.TransformPoint(o + d.normalized * local);
			float dist = Vector3.Distance(ray.origin, p);
			if (dist > distance)
			{
				return false;
			}
			Vector3 lp = o + d.normalized * local - b.center;
			Vector3 n = Vector3.zero;
			float best = -1f;
			for (int i = 0; i < 3; i++)
			{
				float f = b.extents[i] == 0f ? 1f : Mathf.Abs(lp[i]) / b.extents[i];
				if (f > best)
				{
					best = f;
					n = Vector3.zero;
					n[i] = Mathf.Sign(lp[i]);
				}
			}
			hit = new RaycastHit { point = p, distance = dist, collider = this, normal = t.TransformDirection(n) };
			return true;
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
	}

	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class CharacterController : Collider
	{
		public float height = 2f;
		public float radius = 0.5f;
		public Vector3 center;
		float m_FallSpeed;
		public bool isGrounded { get; private set; }
		/// <summary>
		/// For ray casts the controller is a box, radius * 2 wide and deep and height tall, while
		/// Unity's CharacterController is a capsule.
		/// </summary>
		internal override Bounds LocalBounds { get { return new Bounds(center, new Vector3(radius * 2f, height, radius * 2f)); } }

		/// <summary>Moves the transform; y = 0 is the ground, which stops a fall.</summary>
		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 p = transform.position + motion;
			CollisionFlags flags = CollisionFlags.None;
			if (p.y <= 0f && motion.y <= 0f)
			{
				p.y = 0f;
				flags = CollisionFlags.Below;
			}
			transform.position = p;
			isGrounded = flags == CollisionFlags.Below;
			return flags;
		}

		/// <summary>Moves at a speed on the ground plane, with gravity; true when grounded.</summary>
		public bool SimpleMove(Vector3 speed)
		{
			m_FallSpeed = isGrounded ? 0f : m_FallSpeed + 9.81f * Time.deltaTime;
			Move(new Vector3(speed.x, -m_FallSpeed, speed.z) * Time.deltaTime);
			return isGrounded;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
	}

	/// <summary>A collision the host builds and sends with OnCollisionEnter/OnCollisionStay.</summary>
	public class Collision
	{
		public GameObject gameObject { get; set; }
		public Vector3 relativeVelocity { get; set; }
		public ContactPoint[] contacts { get; set; }
	}

	public class ControllerColliderHit
	{
		public Vector3 moveDirection { get; set; }
	}

	/// <summary>Unity's built-in layer names; the user layers have none here.</summary>
	public struct LayerMask
	{
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water" };

		public static string LayerToName(int layer) { return layer >= 0 && layer < s_Names.Length ? s_Names[layer] : ""; }
		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_Names, layerName); }
	}

	public static class Physics
	{
		/// <summary>The nearest hit of the ray on the enabled colliders of active objects.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in (Collider[])Object.FindObjectsOfType(typeof(Collider)))
			{
				RaycastHit h;
				if (c.enabled && c.Raycast(ray, out h, distance) && (!found || h.distance < hitInfo.distance))
				{
					hitInfo = h;
					found = true;
				}
			}
			return found;
		}
	}
}
