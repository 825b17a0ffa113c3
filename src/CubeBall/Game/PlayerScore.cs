/*
 * Holds a player's points, misses and touches and raises PointsChanged with all three whenever any
 * one is set, so setting two values fires the event twice.
 */
using System;

namespace CubeBall.Game
{
	public class PlayerScore
	{
		public event Action<int, int, int> PointsChanged;

		private int _points;
		private int _missed;
		private int _touched;

		public int Points
		{
			get { return _points; }
			set
			{
				_points = value;
				TriggerPointsChanged();
			}
		}

		public int Missed
		{
			get { return _missed; }
			set
			{
				_missed = value;
				TriggerPointsChanged();
			}
		}

		public int Touched
		{
			get { return _touched; }
			set
			{
				_touched = value;
				TriggerPointsChanged();
			}
		}

		private void TriggerPointsChanged()
		{
			// Nothing is raised when there are no subscribers.
			if (PointsChanged != null)
			{
				PointsChanged(Points, Missed, Touched);
			}
		}
	}
}
