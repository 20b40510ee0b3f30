// Stand-in for the Unity engine (UnityEngine): transforms, rect transforms, the camera and the
// vector and rotation math that the scripts use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get { return parentT; } set { SetParent(value); } }

		public Vector3 position
		{
			get { return parentT is null ? localPosition : parentT.position + parentT.rotation * Vector3.Scale(parentT.lossyScale, localPosition); }
			set
			{
				if (parentT is null)
				{
					localPosition = value;
					return;
				}
				Vector3 v = Quaternion.Inverse(parentT.rotation) * (value - parentT.position);
				localPosition = Vector3.Scale(v, Inverse(parentT.lossyScale));
			}
		}

		public Quaternion rotation
		{
			get { return parentT is null ? localRotation : parentT.rotation * localRotation; }
			set { localRotation = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}

		Vector3 lossyScale { get { return parentT is null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }

		static Vector3 Inverse(Vector3 s)
		{
			return new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z);
		}

		internal virtual void CopyLocal(Transform from)
		{
			localPosition = from.localPosition;
			localRotation = from.localRotation;
			localScale = from.localScale;
		}

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			bool was = gameObject.activeInHierarchy;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			parentT?.children.Remove(this);
			parentT = newParent;
			newParent?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				localScale = newParent is null ? scale : Vector3.Scale(scale, Inverse(newParent.lossyScale));
			}
			gameObject.ActivationChanged(was);
		}

		/// <summary>Moves in the transform's own space.</summary>
		public void Translate(float x, float y, float z) { position += rotation * new Vector3(x, y, z); }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void SetAsLastSibling()
		{
			if (parentT is null)
				return;
			parentT.children.Remove(this);
			parentT.children.Add(this);
		}
	}

	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }

		public Vector2 sizeDelta { get; set; }

		/// <summary>The x and y of localPosition.</summary>
		public Vector2 anchoredPosition
		{
			// Read as the local x and y, unlike Unity, where it is measured from the anchors'
			// reference point.
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		/// <summary>
		/// Always centred on the pivot and built from sizeDelta alone, unlike Unity, where the rect
		/// also depends on the anchors and the pivot.
		/// </summary>
		public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			// Writes sizeDelta directly, which in Unity matches SetSizeWithCurrentAnchors only
			// when the anchors on that axis coincide.
			sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
		}

		internal override void CopyLocal(Transform from)
		{
			base.CopyLocal(from);
			sizeDelta = ((RectTransform)from).sizeDelta;
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		/// <summary>
		/// Fixed writable fields in this stub, unlike Unity, where pixelWidth and pixelHeight are
		/// read-only and follow the screen or render target.
		/// </summary>
		public int pixelWidth = 1080, pixelHeight = 1920;

		/// <summary>
		/// Returns the first enabled camera whatever its tag, unlike Unity, which looks only for an
		/// enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { return Array.Find(FindObjectsOfType<Camera>(), c => c.enabled); } }

		public Ray ScreenPointToRay(Vector3 pos)
		{
			float tan = (float)Math.Tan(fieldOfView * Math.PI / 360), half = pixelHeight / 2f;
			Vector3 dir = new Vector3((pos.x - pixelWidth / 2f) / half * tan, (pos.y - half) / half * tan, 1f);
			return new Ray(transform.position, transform.rotation * dir.normalized);
		}
	}

	public static class RectTransformUtility
	{
		/// <summary>With no camera the canvas is screen space, so the position is the screen point.</summary>
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return worldPoint; }

		public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos) { return cam.ScreenPointToRay(screenPos); }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		/// <summary>
		/// Keeps the direction as given, unlike Unity's constructor, which normalizes it.
		/// </summary>
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2(0, 0); } }

		public static Vector2 LerpUnclamped(Vector2 a, Vector2 b, float t) { return a + (b - a) * t; }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).x * (a - b).x + (a - b).y * (a - b).y < 1e-10f; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

		public override bool Equals(object other) { return other is Vector2 v && this == v; }
		public override int GetHashCode() { return HashCode.Combine(x, y); }
		public override string ToString() { return "(" + x.ToString("F2") + ", " + y.ToString("F2") + ")"; }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this * (1 / m) : zero; } }

		public void Set(float newX, float newY, float newZ) { x = newX; y = newY; z = newZ; }

		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		public override bool Equals(object other) { return other is Vector3 v && this == v; }
		public override int GetHashCode() { return HashCode.Combine(x, y, z); }
		public override string ToString() { return "(" + x.ToString("F2") + ", " + y.ToString("F2") + ", " + z.ToString("F2") + ")"; }
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 n = axis.normalized;
			double half = angle * Math.PI / 360;
			float s = (float)Math.Sin(half);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
		}

		/// <summary>Rotates about z, then x, then y, as Unity does.</summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, new Vector3(0, 1, 0)) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, new Vector3(0, 0, 1));
		}

		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		public Vector3 eulerAngles
		{
			get
			{
				double sinX = Math.Clamp(2 * (w * x - y * z), -1, 1);
				double ex = Math.Asin(sinX), ey, ez;
				if (Math.Abs(sinX) < 0.9999)
				{
					ey = Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
					ez = Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
				}
				else
				{
					ey = Math.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
					ez = 0;
				}
				return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
			}
		}

		static float Degrees(double radians)
		{
			double d = radians * 180 / Math.PI;
			return (float)(d < 0 ? d + 360 : d);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
			return new Vector3(r.x, r.y, r.z);
		}
	}
}
