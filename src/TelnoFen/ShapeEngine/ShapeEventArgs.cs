/*
 * Event data naming a shape and, optionally, a 2D point. The id is copied when the event data is
 * constructed and keeps that value if the shape's id changes later.
 */
using UnityEngine;

using TelnoFen.Infrastructure.FileSystem;
using System;

namespace TelnoFen.ShapeEngine {
	public class ShapeEventArgs : EventArgs {

		public int ShapeId { get; private set; }
		public Shape Shape { get; private set; }
		public Vector2 Point;

		public ShapeEventArgs(Shape shape) {
			this.Shape = shape;
			this.ShapeId = shape.id;
		}
		public ShapeEventArgs(Shape shape, Vector2 point) {
			this.Shape = shape;
			this.ShapeId = shape.id;
			this.Point = point;
		}
	}
}
