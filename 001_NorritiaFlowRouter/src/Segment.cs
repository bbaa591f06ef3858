/*
 * Holds one axis-parallel piece of a route: a start point, an end point that RouteFlow moves as
 * routing advances, the direction of growth and a flag for having hit an obstacle. Orientation
 * comes from the direction, not from the points.
 */
using System;
using System.Drawing;


namespace Norritia.Flow.Router {
	
	internal class Segment {
		
		/// <summary>
		/// Starts with zero length at pt.
		/// </summary>
		public Segment(PointF pt, MoveDir dir) {
			startPoint = pt;
			endPoint = pt;
			moveDir = dir;
			obstacle = false;
		}
		
		public bool Contains(PointF pt) {
			if (IsHorizontal())
				return (pt.X >= Math.Min(startPoint.X,endPoint.X) && pt.X <= Math.Max(startPoint.X,endPoint.X)
				    && pt.Y == startPoint.Y);
			else
				return (pt.Y >= Math.Min(startPoint.Y,endPoint.Y) && pt.Y <= Math.Max(startPoint.Y,endPoint.Y)
				    && pt.X == startPoint.X);
		}

		/// <summary>
		/// Like Contains but excludes both endpoints; both compare the fixed coordinate with exact
		/// float equality.
		/// </summary>
		public bool StrictlyContains(PointF pt) {
			if (IsHorizontal())
				return (pt.X > Math.Min(startPoint.X,endPoint.X) && pt.X < Math.Max(startPoint.X,endPoint.X)
				    && pt.Y == startPoint.Y);
			else
				return (pt.Y > Math.Min(startPoint.Y,endPoint.Y) && pt.Y < Math.Max(startPoint.Y,endPoint.Y)
				    && pt.X == startPoint.X);
		}

		public bool IsVertical() {
			return (moveDir==MoveDir.North || moveDir==MoveDir.South);
		}
			
		public bool IsHorizontal() {
			return (moveDir==MoveDir.East || moveDir==MoveDir.West);
		}
		
        private MoveDir moveDir;
        public MoveDir MoveDir {
            get { return moveDir; }
            set { moveDir = value; }
        }

        private PointF startPoint;
        public PointF StartPoint {
            get { return startPoint; }
            set { startPoint = value; }
        }

        private PointF endPoint;
        public PointF EndPoint {
            get { return endPoint; }
            set { endPoint = value; }
        }
        
        private bool obstacle;
        public bool Obstacle {
            get { return obstacle; }
            set { obstacle = value; }
        }
	}
}
