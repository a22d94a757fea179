/*
 * Subscribes to the pointer events of an InputManager and routes each one to the interaction
 * handlers stored in its public fields. Left clicks go down a priority chain that stops once a
 * handler marks the event used. Right clicks and button releases go only to VoxelInteraction, and
 * pointer holds go to VoxelInteraction or else to HandController. The fields are assigned after
 * construction, but the subscriptions are live from the constructor on.
 */
using TelnoFen.Infrastructure;
using TelnoFen.MagicCraft.Actors;
using TelnoFen.ShapeEngine;
using TelnoFen.VoxelEngine;

namespace TelnoFen.VoxelEngine
{
	public class InputObserver
	{
		#region Fields
		public VoxelInteraction VoxelInteraction;
		public HandController HandController;
		public ShapeInteraction ShapeInteractiion;
		public ActorsInteraction ActorsInteraction;
		#endregion

		#region Properties
		public InputManager inputManager { get; private set; }
		#endregion

		#region Constructor
		/// <summary>
		/// When no manager is passed, the one registered in SingletonManager is used.
		/// </summary>
		public InputObserver(InputManager inputManager = null)
		{
			if (inputManager == null)
			{
				SingletonManager.Get(out inputManager);
			}
			this.inputManager = inputManager;
			this.inputManager.PointerHoldStart += HoldMouseBgn;
			this.inputManager.PointerHoldEnd += HoldMouseEnd;
			this.inputManager.PointerClicked += HandleLeftClick;
			this.inputManager.MouseRightClick += HandleRightClick;
			this.inputManager.ButtonReleased += HandleButtonReleased;
		}
		#endregion

		#region Delegate

		public delegate void HandledEvent(object sender, InputEventArgs args);
		#endregion

		#region Methods

		/// <summary>
		/// The order sets priority: shapes, then actors, then voxels, then actor combat, and a
		/// handler that sets args.used stops the later ones. ShapeInteractiion, ActorsInteraction
		/// and VoxelInteraction are called without a null check, so they must be set before clicks
		/// arrive.
		/// </summary>
		private void HandleLeftClick(object sender, InputEventArgs args)
		{
			if (!args.used)
			{
				ShapeInteractiion.HandleClick(sender, args);
			}

			if (!args.used)
			{
				ActorsInteraction.HandleClick(sender, args);
			}

			if (!args.used)
			{
				VoxelInteraction.HandleClick(sender, args);
			}
			
			if (!args.used)
			{
				ActorsInteraction.HandleClickCombat(sender, args);
			}
		}

		private void HandleRightClick(object sender, InputEventArgs args)
		{
			VoxelInteraction.HandleMouseRightClick(sender, args);
		}

		private void HandleButtonReleased(object sender, InputEventArgs args)
		{
			VoxelInteraction.HandleButtonReleased(sender, args);
		}

		private void HoldMouseBgn(object sender, InputEventArgs args)
		{
			RouteHoldMouse(sender, args, true);
		}

		private void HoldMouseEnd(object sender, InputEventArgs args)
		{
			RouteHoldMouse(sender, args, false);
		}

		/// <summary>
		/// VoxelInteraction takes precedence when it is assigned, and the hold becomes a dig start
		/// or end. HandController only sees holds when VoxelInteraction is null.
		/// </summary>
		private void RouteHoldMouse(object sender, InputEventArgs args, bool begin)
		{
			var voxelInteractionNotEmpty = VoxelInteraction != null;
			if (voxelInteractionNotEmpty)
			{
				if (begin)
				{
					VoxelInteraction.DigStart(sender, args);
				}
				else
				{
					VoxelInteraction.DigEnd(sender, args);
				}
				return;
			}

			var handControllerNotEmpty = HandController != null;
			if (handControllerNotEmpty)
			{
				if (begin)
				{
					HandController.TryBeginRotation(sender, args);
				}
				else
				{
					HandController.TryEndingRotation(sender, args);
				}
			}
		}

		#endregion
	}
}
