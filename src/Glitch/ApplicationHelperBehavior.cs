/*
 * Unity focus callback that copies the application's focus state into the engine singleton.
 */
using UnityEngine;

namespace Glitch
{
	public class ApplicationHelperBehavior : MonoBehaviour
	{
		public void OnApplicationFocus(bool hasFocus)
		{
			Engine.Instance.hasApplicationFocus_ = hasFocus;
		}
	}
}
