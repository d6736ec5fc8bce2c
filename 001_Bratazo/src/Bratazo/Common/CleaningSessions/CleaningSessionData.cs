/*
 * Snapshot of one cleaning session's state. Most fields are nullable, so an absent value stays
 * distinct from zero or false. Poses are kept in world coordinates and converted through
 * WorldToImage. When that matrix is missing, the identity is used instead, so image and world
 * coordinates coincide.
 */
using System;
using Bratazo.Common.Math2d;

namespace Bratazo.Common.CleaningSessions
{
	public class CleaningSessionData
	{
		public DateTime LastUpdate { get; set; }

		public string MapImageUrl { get; set; }
		public DateTime? StartTime { get; set; }
		public DateTime? EventTime { get; set; }
		public long? PitstopDuration { get; set; }
		public long? CleaningDuration { get; set; }
		public float? AreaCovered { get; set; }
		public Pose RobotPose { get; set; }
		public Pose ChargerPose { get; set; }
		public bool? IsTimeReliable { get; set; }
		public bool? IsRobotPoseReliable { get; set; }
		public bool? IsChargerPoseReliable { get; set; }
		public CleaningSessionMessageType? MessageType { get; set; }
		public int? RobotUserError { get; set; }
		public int? RobotInternalError { get; set; }
		public CleaningSessionCompletion? Completion { get; set; }
		public string SerializedStateMachine { get; set; }
		public int? PitstopCount { get; set; }
		public Matrix2d? WorldToImage { get; set; }
		
		/// <summary>
		/// A null RobotPose yields null here, because the Pose multiplication operator returns null
		/// for a null pose.
		/// </summary>
		public Pose RobotPoseImageCoordinates => RobotPose * (WorldToImage ?? Matrix2d.Identity);
		public Pose ChargerPoseImageCoordinates => ChargerPose * (WorldToImage ?? Matrix2d.Identity);
		/// <summary>
		/// Takes the image corners (0,0) and (1,1) back to world space through the inverse matrix.
		/// Without a matrix they come back unchanged as (0,0) and (1,1).
		/// </summary>
		public Vector2d WorldTopLeft => new Vector2d(0, 0) * (WorldToImage ?? Matrix2d.Identity).Inverse();
		public Vector2d WorldBottomRight => new Vector2d(1, 1) * (WorldToImage ?? Matrix2d.Identity).Inverse();

		
		public string PersistentMapId { get; set; }
		public int PersistentMapSN { get; set; }
	}
}
