using Util;
using Math;
using UnityEngine;
using Glitch;

namespace Scene
{
	/// <summary>
	/// A camera over one scene. It stays visible until hide has been called as many times as show.
	/// </summary>
	public class Viewport
	{
		internal ViewportType type_;
		internal Camera camera_;
		
		// scene we're viewing
		internal Scene scene_;
		
		internal Color bgColor_;
		internal bool isVisible_;
		private int showCount_;

		public Viewport(ViewportType type, Scene scene)
		{
			type_ = type;
			scene_ = scene;
			bgColor_ = type.bgColor_;
			isVisible_ = false;
			showCount_ = 0;
			camera_ = new Camera(this, type.bounds_);
		}

		public bool isVisible()
		{
			return isVisible_;
		}
		
		public Camera getCamera()
		{
			return camera_;
		}
		
		internal void show()
		{
			isVisible_ = true;
			camera_.show();
			++showCount_;
		}
		
		internal void hide()
		{
			--showCount_;
			// The camera hides only when the last show has been matched by a hide.
			if (showCount_ == 0)
			{
				camera_.hide();
				isVisible_ = false;
			}
		}
		
		internal void updateGraphics(float elapsedTime)
		{
			// update camera here so viewports
			// hidden don't have a camera update
			camera_.updateGraphics(elapsedTime);
			
			// iterate through the drawn layers, updating as needed
			// before we render
			scene_.render(camera_);
		}
	}
}
