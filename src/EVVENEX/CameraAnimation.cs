/*
 * Collects camera position and rotation offsets that character behaviours add during a frame, and
 * applies them to the character camera on top of a base height taken from the controller.
 * Behaviours call the Add methods; Update then sums the position offsets, multiplies the rotation
 * offsets into the current local rotation and clamps the height; Reset keeps a copy of the
 * position offsets and clears both lists for the next frame. Init must run before anything reads
 * properties, because properties goes through the parent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EVVENEX
{
	[System.Serializable]
	public class CameraAnimation
	{
		private J23Control m_parent;

		public List<Vector3> positionOffsets = new List<Vector3>();

		private List<Vector3> m_positionOffsets = new List<Vector3>();
		private List<Quaternion> m_rotationOffsets = new List<Quaternion>();

		private float m_heightMod = 1f;

		#region Lifecycle

		private Internal.Properties properties { get { return m_parent.properties; } }

		/// <summary>
		/// Divides the controller height in the base camera height; Crouch sets 0.3 while
		/// crouching, so a 0.6 tall crouched controller still gives a base of 0.6 / 0.3 * 0.5 - 0.3
		/// = 0.7.
		/// </summary>
		public float heightMod { get { return m_heightMod; } set { m_heightMod = value; } }
		public int FOV
		{
			get {return s_fov; }
			set { s_fov = value; }
		}
		/// <summary>
		/// Being static, the value is shared by every instance.
		/// </summary>
		private static int s_fov { get; set; } //holding fov in static so it persists after game restarts

		public void Init(J23Control parent)
		{
			m_parent = parent;
			properties.character.camera.fieldOfView = FOV;
		}

		/// <summary>
		/// The rotation is multiplied onto the existing localRotation rather than assigned, so it
		/// composes with whatever rotation the camera already has.
		/// </summary>
		public void Update()
		{
			//Camera Rotation
			properties.character.camera.transform.localRotation *= GetRotationOffset();

			//Camera Position
			float defHeight = properties.character.controller.height / heightMod * 0.5f - 0.3f;
			properties.character.camera.transform.localPosition = (Vector3.up * defHeight
				+ GetPositionOffset());

			//Ensure position inside collider
			Vector3 pos = properties.character.camera.transform.localPosition;
			// Lower bound on camera height: with height 2 and near clip 0.3 it is -0.8 - 0.435 =
			// -1.235.
			pos.y = Mathf.Max(pos.y, -properties.character.controller.height * 0.4f - properties.character.camera.nearClipPlane * 1.45f);
			properties.character.camera.transform.localPosition = pos;
		}

		public void Reset()
		{
			//Clear data
			positionOffsets = new List<Vector3>(m_positionOffsets);
			// positionOffsets is copied before the clear, so it holds the previous frame's
			// offsets.
			m_positionOffsets.Clear();
			m_rotationOffsets.Clear();
		}
		#endregion

		private Vector3 GetPositionOffset()
		{
			Vector3 offset = Vector3.zero;

			if (m_positionOffsets != null || m_positionOffsets.Count != 0)
			for (int i = 0; i < m_positionOffsets.Count; i++)
			{
				offset += m_positionOffsets[i];
			}
			return offset;
		}

		/// <summary>
		/// Offsets compose in the order they were added, and quaternion products depend on order.
		/// </summary>
		private Quaternion GetRotationOffset()
		{
			Quaternion offset = Quaternion.identity;

			if (m_rotationOffsets != null || m_rotationOffsets.Count != 0)
			for (int i = 0; i < m_rotationOffsets.Count; i++)
			{
				offset *= m_rotationOffsets[i];
			}
			return offset;
		}

		#region Interface

		public void AddPositionOffset(float x, float y, float z) { AddPositionOffset(new Vector3(x, y, z)); }
		public void AddPositionOffset(Vector3 offset) { m_positionOffsets.Add(offset); }

		public void AddRotationOffset(float x, float y, float z) { AddRotationOffset(new Vector3(x, y, z)); }
		/// <summary>
		/// Euler angles are in degrees.
		/// </summary>
		public void AddRotationOffset(Vector3 offset) { AddRotationOffset(Quaternion.Euler(offset)); }
		public void AddRotationOffset(Quaternion offset) { m_rotationOffsets.Add(offset); }
		#endregion
	}
}
