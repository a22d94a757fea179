/*
 * Reports the player's dealings with the island objects: a click whose ray meets an object
 * (InteractiveShapeClicked), and the player's body entering and leaving one
 * (InteractiveShapeEnter/Exit, fed by the player's rigid body through CheckTrigger).
 */
using System;
using System.Collections.Generic;
using TelnoFen.Infrastructure;
using UnityEngine;

namespace TelnoFen.ShapeEngine
{
	public class ShapeInteraction
	{
		private readonly ShapeManager shapeManager_;
		private readonly HashSet<Shape> inside_ = new HashSet<Shape>();

		public event EventHandler<ShapeEventArgs> InteractiveShapeClicked;
		public event EventHandler<ShapeEventArgs> InteractiveShapeTouched;
		public event EventHandler<ShapeEventArgs> InteractiveShapeEnter;
		public event EventHandler<ShapeEventArgs> InteractiveShapeExit;

		public ShapeInteraction()
		{
			SingletonManager.Get(out shapeManager_);
		}

		public void HandleClick(object sender, InputEventArgs args)
		{
			if (args.hit.collider == null)
				return;

			Shape shape = args.hit.collider.GetComponentInParent<Shape>();
			if (shape == null)
				return;

			args.used = true;
			if (InteractiveShapeClicked != null)
				InteractiveShapeClicked(this, new ShapeEventArgs(shape, args.pointerPosition));
		}

		public void CheckTrigger(Vector3 point)
		{
			foreach (var shape in shapeManager_.Shapes)
			{
				if (shape == null)
					continue;

				if (shape.CheckCollision(point))
				{
					if (inside_.Add(shape) && InteractiveShapeEnter != null)
						InteractiveShapeEnter(this, new ShapeEventArgs(shape));
				}
				else if (inside_.Remove(shape) && InteractiveShapeExit != null)
				{
					InteractiveShapeExit(this, new ShapeEventArgs(shape));
				}
			}
		}
	}
}
