// A composite Graphic (or a Text with children) keeps its children's placement relative to it
// through moveTo, setScale and Clone.
using Gfx;
using Math;
using UnityEngine;
using Xunit;

public class GfxTests
{
	[Fact]
	public void CompositeKeepsItsChildrenInPlace()
	{
		Isolated.Run(typeof(GfxTests), nameof(Composite));
	}

	private static void Composite()
	{
		// A filled box of 10 with a border of 1 (its border hangs on an object of its own), and a
		// border-only box of 1 placed at (20, 0) before it is added.
		VectorArt box = new VectorArt(-5, 5, -5, 5, Color.white, 1, Color.black);
		VectorArt mark = new VectorArt(-0.5f, 0.5f, -0.5f, 0.5f, Color.white, 1);
		mark.moveTo(new Vector2(20, 0));
		Graphic composite = new Graphic(box, mark);
		AssertBounds(-5.5f, 21f, -5.5f, 5.5f, composite);

		composite.moveTo(new Vector2(100, 50));
		AssertBounds(94.5f, 121f, 44.5f, 55.5f, composite);
		composite.setScale(2);
		AssertBounds(89f, 142f, 39f, 61f, composite);

		Graphic clone = composite.Clone() as Graphic;
		Assert.Equal(new Vector2(100, 50), clone.getPosition());
		AssertBounds(89f, 142f, 39f, 61f, clone);
		// The clone's children are its own.
		clone.moveTo(Vector2.zero);
		AssertBounds(-11f, 42f, -11f, 11f, clone);
		AssertBounds(89f, 142f, 39f, 61f, composite);

		// A child added to a text (built flipped and at three times its scale) keeps its world
		// placement too, then follows the text.
		Text label = new Text("X", new Font(), 15, Color.white, TextAlignment.Center);
		label.addGraphic(mark);
		Assert.Equal(21f, label.getBounds().r_, 3);
		label.moveTo(new Vector2(100, 50));
		label.setScale(2);
		Assert.Equal(142f, label.getBounds().r_, 3);
	}

	private static void AssertBounds(float left, float right, float top, float bottom, Graphic gfx)
	{
		AABBox b = gfx.getBounds();
		Assert.Equal(new[] { left, right, top, bottom }, new[] { b.l_, b.r_, b.t_, b.b_ }, new Near());
	}

	private sealed class Near : System.Collections.Generic.IEqualityComparer<float>
	{
		public bool Equals(float a, float b) { return Mathf.Abs(a - b) < 1e-3f; }
		public int GetHashCode(float a) { return 0; }
	}
}
