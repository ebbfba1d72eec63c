/*
 * Fixed set of message kinds, each with a name, a path-like prefix shown before the text and a
 * colour used for that prefix.
 */
using Gfx;
using Util;

using UnityEngine;

namespace Game {
	public class MsgType : CustomEnum<MsgType> {
		public static readonly MsgType INFO = new MsgType("Info", "~/Log", Base.SHIELD_GREEN);
		public static readonly MsgType ERROR = new MsgType("Normal", "~/Error", Base.SHIELD_GREEN);
		public static readonly MsgType HOME = new MsgType("Home", "~/Home", Base.SHIELD_GREEN);
		public static readonly MsgType TIP = new MsgType("Tip", "~/ReadMe", ColorUtil.CYAN);
		public static readonly MsgType ALERT = new MsgType("Alert", "~/Security", ColorUtil.RED);
		public static readonly MsgType WARNING = new MsgType("Warning", "~/Warning", ColorUtil.RED);

		/// <summary>
		/// Read directly by Msg when tinting the prefix text.
		/// </summary>
		internal Color color_;
		internal string prefix_;

		private MsgType(string name, string prefix, Color color) : base(name) {
			color_ = color;
			prefix_ = prefix;
		}

		public string getPrefix() {
			return prefix_;
		}

		public Color getColor() {
			return color_;
		}
	}
}
