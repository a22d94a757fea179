/*
 * Base class for windows that pick from a list, sharing one lazily built button grid.
 */
using UnityEngine;
using TelnoFen.Infrastructure;

namespace TelnoFen.MagicCraft.Authorization
{
	public abstract class SelectAuthWindow : AuthGameWindow
	{
		protected GridPanel grid;

		protected void BuildGrid()
		{
			// The grid is created and set as the window content once; later builds only clear its
			// buttons.
			if(grid == null)
			{
				grid = new GridPanel(conteiner.transform, false, true, 440, 90);
				SetContent(grid.gameObject.transform, true, true);
			}
			else
			{
				grid.Clear();
			}
		}
	}
}
