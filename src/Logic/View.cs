namespace Logic {
	/// <summary>
	/// The visible area in game units, set by Main from the screen: at least the 750 x 1334 design
	/// area. viewToScreenRatio is screen pixels per view unit.
	/// </summary>
	public static class View {
		public static float width;
		public static float height;
		public static float viewToScreenRatio;
	}
}
