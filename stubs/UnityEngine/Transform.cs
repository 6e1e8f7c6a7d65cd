// Stand-in for Unity's Transform: the hierarchy, local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> m_Children = new List<Transform>();
		Transform m_Parent;
		Vector3 m_LocalPosition = Vector3.zero;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform _parent, bool _worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = _parent;
			if (_parent != null) _parent.m_Children.Add(this);
			if (_worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = _parent != null ? _parent.lossyScale : Vector3.one;
				m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Host.Activate(gameObject);
		}

		/// <summary>Sets the parent with the local values kept, as a loaded file does.</summary>
		internal void AttachTo(Transform _parent)
		{
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = _parent;
			if (_parent != null) _parent.m_Children.Add(this);
		}

		static float Div(float _a, float _b) { return _b == 0.0f ? _a : _a / _b; }

		public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }
		public int childCount { get { return m_Children.Count; } }
		public int GetChildCount() { return m_Children.Count; }
		public Transform GetChild(int _index) { return m_Children[_index]; }
		/// <summary>
		/// This enumerates a copy of the child list taken at the start, so every child present then
		/// is visited even if children are reparented mid-loop. Unity's enumerator indexes the live
		/// list instead, so detaching children during a foreach there skips some.
		/// </summary>
		public IEnumerator GetEnumerator() { return new List<Transform>(m_Children).GetEnumerator(); }

		public Transform Find(string _name)
		{
			Transform current = this;
			foreach (string part in _name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.m_Children)
					if (child.name == part) { next = child; break; }
				if (next == null) return null;
				current = next;
			}
			return current;
		}
		public Transform FindChild(string _name) { return Find(_name); }

		/// <summary>
		/// Parent and local scales are multiplied component by component and rotations are ignored,
		/// whereas Unity derives lossyScale from the world matrix. Under a rotated parent with
		/// non-uniform scale, the two results differ.
		/// </summary>
		public Vector3 lossyScale
		{
			get
			{
				Vector3 ps = m_Parent != null ? m_Parent.lossyScale : Vector3.one;
				return Vector3.Scale(ps, m_LocalScale);
			}
		}

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 TransformPoint(Vector3 _position)
		{
			Vector3 p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, _position);
			return m_Parent == null ? p : m_Parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 _position)
		{
			Vector3 p = m_Parent == null ? _position : m_Parent.InverseTransformPoint(_position);
			p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
			return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
		}

		public void Rotate(float _x, float _y, float _z) { Rotate(new Vector3(_x, _y, _z), Space.Self); }
		public void Rotate(float _x, float _y, float _z, Space _relativeTo) { Rotate(new Vector3(_x, _y, _z), _relativeTo); }
		public void Rotate(Vector3 _eulerAngles, Space _relativeTo)
		{
			Quaternion q = Quaternion.Euler(_eulerAngles);
			if (_relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}

		/// <summary>Unity 3's RotateAround(axis, angle): about a world axis through the object's own position.</summary>
		public void RotateAround(Vector3 _axis, float _angle) { rotation = Quaternion.AngleAxis(_angle, _axis) * rotation; }
		/// <summary>Unity 3's RotateAroundLocal(axis, angle): about an axis given in local space.</summary>
		public void RotateAroundLocal(Vector3 _axis, float _angle) { m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(_angle, _axis); }

		public void LookAt(Vector3 _worldPosition) { LookAt(_worldPosition, Vector3.up); }
		public void LookAt(Vector3 _worldPosition, Vector3 _worldUp)
		{
			Vector3 dir = _worldPosition - position;
			if (dir.sqrMagnitude > 0.0f) rotation = Quaternion.LookRotation(dir, _worldUp);
		}
	}
}
