/*
 * Groups a visibility flag, a button and an effect object, all set through the constructor.
 */
using UnityEngine;

namespace Scripts.UI.福利
{
	public class Fuli
	{
		public Fuli(bool is_visible, dfButton button, GameObject effect)
		{
			this.is_visible = is_visible;
			this.button = button;
			this.effect = effect;
		}

		public bool is_visible;

		public dfButton button;

		public GameObject effect;
	}
}
