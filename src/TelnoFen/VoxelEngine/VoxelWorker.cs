/*
 * Casts a ray through a grid of unit voxels, one cell at a time, and stops at the first cell whose
 * value is non-zero or once the current hit point is at least limit away from the start.
 * VoxelManager.GetVoxel refills two reused VoxelWrap instances, and they in turn update two reused
 * VoxelEventArgs: busy describes the cell just read and empty the cell read before it. On a hit
 * both args are returned; when the limit is reached or no crossing is found, both are set to null.
 * HitPoint is the last face point crossed, and side records the step direction: 0/1 for +x/-x, 2/3
 * for +y/-y, 4/5 for +z/-z.
 */
using UnityEngine;
using TelnoFen.VoxelGenerator;

namespace TelnoFen.VoxelEngine
{
	public class VoxelWorker
	{
		private VoxelManager voxelManager_;
		/// <summary>
		/// Handed out as the out arguments on every call, so a caller that keeps them sees their
		/// contents change on the next raycast.
		/// </summary>
		private VoxelEventArgs busy_;
		private VoxelEventArgs empty_;
		private VoxelWrap voxelBusy;
		private VoxelWrap voxelEmpty;
		public VoxelWorker
		(VoxelManager manager)
	{
			voxelManager_ = manager;
			busy_ = new VoxelEventArgs();
			empty_ = new VoxelEventArgs();
			voxelBusy = new VoxelWrap();
			voxelEmpty = new VoxelWrap();
		}
		public void VoxelRaycast(Vector3 from
			, Vector3 dir
			, float limit
			, out VoxelEventArgs empty
			, out VoxelEventArgs busy
			, out Vector3 HitPoint
			, out byte side)
		{
			busy = busy_;
			empty = empty_;
			// Starting HitPoint at from makes the first distance check zero, so the loop runs at
			// least once.
			HitPoint = from;
			side = 0;
			VoxelKey idVoxel = new VoxelKey(from)
				;
			VoxelKey hitKey;
			hitKey = new VoxelKey()
				;
			voxelManager_.GetVoxel(voxelBusy
				, idVoxel);
			// Both args describe the start cell, so a ray that begins inside a solid voxel reports
			// it as empty and busy alike.
			voxelEmpty.set(voxelBusy);
			empty.Update(voxelEmpty
				, voxelEmpty.Value
				, voxelEmpty.parent == null
				? 0 : voxelEmpty.parent
				.GlobalKey2Index(idVoxel));
			busy.Update(voxelBusy
				, voxelBusy.Value
				, voxelBusy.parent == null
				? 0 : voxelBusy.parent.
				GlobalKey2Index(idVoxel));
			if (voxelBusy.Value != 0)
			{
				return;
			}
			#region Dirs Variables
			#region Dir
			// Each ratio gives how far one axis moves per unit of another, e.g. kX = dy/dx gives y
			// at the next x plane.
			float kX
				= dir.y / dir.x;
			float kZ
				= dir.z / dir.x;
			float kY
				= dir.x / dir.y;
			float kZY
				= dir.z / dir.y;
			float kXZ
				= dir.x / dir.z;
			float kYZ
				= dir.y / dir.z;
			#endregion
			VoxelKey sign;
			sign = new VoxelKey();
			// A zero component counts as negative, stepping toward the lower boundary.
			sign.x = dir.x > 0 ? 1 : -1;
			sign.y = dir.y > 0 ? 1 : -1;
			sign.z = dir.z > 0 ? 1 : -1;
			int i;
			float iY, iZ, iX;
			#endregion
			int steps = 0;
			// The walk is bounded by distance along the ray, not by step count; steps only counts
			// steps.
			while (Vector3.Distance(from
				, HitPoint)
				< limit)
			{
				steps++;
				if (idVoxel.InRange(voxelManager_))
				{
					// The previous cell moves into voxelEmpty before voxelBusy is refilled, and
					// its index comes from hitKey, the last cell confirmed empty.
					voxelEmpty.set(voxelBusy);
					voxelManager_.GetVoxel(voxelBusy
						, idVoxel);
					empty.Update(voxelEmpty
						, voxelEmpty.Value
						, voxelEmpty.parent == null
						? 0 : voxelEmpty.parent
						.GlobalKey2Index(hitKey));
					busy.Update(voxelBusy
						, voxelBusy.Value
						, voxelBusy.parent == null
						? 0 : voxelBusy.parent
						.GlobalKey2Index(idVoxel));
					if (voxelBusy.Value != 0)
					{
						return;
					}
					hitKey = idVoxel;
				}
				//intersection with the next plane on X
				i = idVoxel.x;
				// Heading +x from cell 3 tests the plane x=4, heading -x tests x=3. With from
				// (3.5,0,0) and dir (1,0.5,0), kX=0.5 gives iY=0.25.
				if (sign.x > 0)
				{
					i++;
				}
				iY = kX
					* (i
						- from.x)
					+ from.y;
				iZ = kZ
					* (i
						- from.x)
					+ from.z;

				// Inside is inclusive, so an edge or corner hit goes to the X test first, then Z,
				// then Y.
				if (Inside(iY
					, idVoxel.y)
					&& Inside(iZ
					, idVoxel.z))
				{
					idVoxel.x += sign.x;
					side = (byte)(sign.x > 0 ? 0 : 1);
					HitPoint.Set(i
						, iY
						, iZ);
					continue;
				}
				//intersection with the next plane on Z
				i = idVoxel.z;
				if (sign.z > 0)
				{
					i++;
				}
				iX = kXZ * (i
					- from.z)
					+ from.x;
				iY = kYZ * (i
					- from.z)
					+ from.y;
				if (Inside(iX
					, idVoxel.x)
					&& Inside(iY
					, idVoxel.y))
				{

					idVoxel.z += sign.z;
					side = (byte)(sign.z > 0
						? 4 : 5);
					HitPoint.Set(iX
						, iY
						, i);
					continue;
				}
				//intersection with the next plane on Y
				i = idVoxel.y;
				if (sign.y > 0)
				{
					i++;
				}
				iX = kY * (i - from.y)
					+ from.x;
				iZ = kZY * (i - from.y)
					+ from.z;
				if (Inside(iX
					, idVoxel.x)
					&& Inside(iZ
					, idVoxel.z))
				{

					idVoxel.y += sign.y;
					side = (byte)(sign.y > 0
						? 2 : 3);
					HitPoint.Set(iX
						, i
						, iZ);
					continue;
				}
				// No boundary of the current cell was crossed within its span, so the walk ends
				// with no result.
				empty = null;
				busy = null;
				return;
			}
			empty = null;
			busy = null;
		}
		/// <summary>
		/// Both ends count: 3.0 is inside cell 2 and cell 3.
		/// </summary>
		public static bool Inside(float value, int pos)
		{
			return pos <= value
				&& value <= pos + 1;
		}
	}
}
