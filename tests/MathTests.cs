// The rules that collision, paths and art rest on: rotation direction and units, triangulation of
// a concave polygon, Range.getValue, reading back the vector and range text forms, and goals that
// paths head for, off-grid positions and trial walls.
using System.Collections.Generic;
using System.Linq;
using Math;
using UnityEngine;
using Xunit;
using Range = Math.Range;

public class MathTests
{
	[Fact]
	public void RotationTurnsXTowardYInDegreesOrRadians()
	{
		Vector2 v = new Vector2(3, 4);
		AssertNear(new Vector2(-4, 3), v.RotateCopy(90));
		AssertNear(new Vector2(-4, 3), v.RotateRadCopy(Mathf.PI / 2));
		// The transforms turn the same way, so a graphic turned by an angle is drawn where its
		// collision shape turned by that angle lies.
		AssertNear(Quaternion.AngleAxis(90, new Vector3(0, 0, 1)) * new Vector3(3, 4, 0), v.RotateCopy(90));

		// The orientation is the angle that turns +x along v.
		Assert.Equal(-135f, Vector2Util.GetOrientation(new Vector2(-1, -1)), 4);
		AssertNear(v, (Vector2Util.UNIT_X * 5).RotateCopy(Vector2Util.GetOrientation(v)));
		AssertNear(v, (Vector2Util.UNIT_X * 5).RotateRadCopy(Vector2Util.GetOrientationRad(v)));
	}

	[Fact]
	public void TriangulationCoversAConcavePolygonExactly()
	{
		// A U: the square 0..3 without the notch 1..2 x 1..3.
		Vector2[] u = { new Vector2(0, 0), new Vector2(3, 0), new Vector2(3, 3), new Vector2(2, 3),
		                new Vector2(2, 1), new Vector2(1, 1), new Vector2(1, 3), new Vector2(0, 3) };
		foreach (Vector2[] outline in new[] { u, u.Reverse().ToArray() })
		{
			int[] indices = PolygonUtil.Triangulate(outline);
			Assert.Equal((outline.Length - 2) * 3, indices.Length);
			// Points off every line through two corners: inside the U each lies in exactly one
			// triangle, outside in none.
			for (float x = -0.3963f; x < 3.5f; x += 0.25f)
			{
				for (float y = -0.4281f; y < 3.5f; y += 0.25f)
				{
					Vector2 p = new Vector2(x, y);
					bool inside = x > 0 && x < 3 && y > 0 && y < 3 && !(x > 1 && x < 2 && y > 1);
					int covering = 0;
					for (int i = 0; i < indices.Length; i += 3)
					{
						if (InTriangle(p, outline[indices[i]], outline[indices[i + 1]], outline[indices[i + 2]]))
						{
							++covering;
						}
					}
					Assert.True((inside ? 1 : 0) == covering, "point " + p + " lies in " + covering + " triangles");
				}
			}
		}
	}

	[Fact]
	public void RangeValuesAndTextFormsReadBack()
	{
		Range shrink = Range.SHRINK;
		Assert.Equal(new[] { 1f, 0.75f, 0f }, new[] { shrink.getValue(0), shrink.getValue(0.25f), shrink.getValue(1) });

		// Vector2Util's and Range's own text keeps every digit; Vector2.ToString keeps one decimal.
		Vector2 v = new Vector2(-1e-7f, 12345.678f);
		Assert.Equal(v, Vector2Util.FromString(Vector2Util.ToString(v)));
		Assert.Equal(new Vector2(1.5f, -2f), Vector2Util.Parse(new Vector2(1.5f, -2f).ToString()));
		Range range = new Range(-0.1f, 3e8f);
		Range read = Range.Parse(range.ToString());
		Assert.Equal(new[] { range.start_, range.end_ }, new[] { read.start_, read.end_ });
	}

	[Fact]
	public void AGoalAddedAheadTakesOverPathsAndAPathOnItsLastGoalEnds()
	{
		// A decoy goes in ahead of the two base goals, so a path heading for the first goal turns
		// to it.
		Nav.NavGrid grid = new Nav.NavGrid(2f, 5, 5);
		grid.createGoalObject(new Vector2(-2, 0), true);
		grid.createGoalObject(new Vector2(2, 0), true);
		Nav.NavGridPath path = grid.createPathIgnoreCollisions(new Vector2(4, 4), 1);
		Nav.NavGridGoalObject decoy = grid.createGoalObject(new Vector2(0, 2), false);
		Assert.Equal(0, decoy.getGoalLayer());
		Assert.Equal(0, path.getCurrentGoal());

		// A path that starts on the last goal has arrived.
		Nav.NavGrid single = new Nav.NavGrid(2f, 5, 5);
		Nav.NavGridGoalObject goal = single.createGoalObject(new Vector2(0, 0), true);
		Nav.NavGridPath last = single.createPathIgnoreCollisions(goal.getPosition(), 0);
		bool teleported = false;
		Assert.True(last.move(1f, ref teleported));
	}

	[Fact]
	public void AnOffGridPathIsClampedAndATrialWallLeavesNoObstacle()
	{
		// A path that may not be walled off, started and moved just outside the grid, stands on
		// the nearest edge cell and protects it.
		Nav.NavGrid grid = new Nav.NavGrid(2f, 5, 5);
		grid.createGoalObject(new Vector2(-4, 0), true);
		Nav.NavGridPath path = grid.createPath(new Vector2(5.5f, 0), 0, false, 0f);
		path.setPosition(new Vector2(4, 5.5f));
		Assert.Same(grid.getCell(new Vector2(4, 4)), grid.getCell(path.getPosition()));
		Assert.True(grid.wallsOff(new List<Nav.NavGridCell> { grid.getCell(new Vector2(4, 4)) }));

		// Trying a wall elsewhere removes its trial obstacles again.
		Nav.NavGridCell cell = grid.getCell(new Vector2(0, -4));
		Assert.False(grid.wallsOff(new List<Nav.NavGridCell> { cell }));
		Assert.False(cell.isObstacle());
	}

	private static bool InTriangle(Vector2 p, Vector2 a, Vector2 b, Vector2 c)
	{
		float d1 = Vector2Util.Cross(b - a, p - a);
		float d2 = Vector2Util.Cross(c - b, p - b);
		float d3 = Vector2Util.Cross(a - c, p - c);
		return (d1 > 0 && d2 > 0 && d3 > 0) || (d1 < 0 && d2 < 0 && d3 < 0);
	}

	private static void AssertNear(Vector2 expected, Vector2 actual)
	{
		Assert.True(Vector2Util.Dist(expected, actual) < 1e-4f, "expected " + expected + ", got " + actual);
	}
}
