/*
 * Holds context menu visibility flags and flattens them into a bool array whose positions identify
 * each flag.
 */
namespace WCFClient
{
	public class ShellMenuConfig
	{
		public bool ShowContextMenu { get; set; }
		public bool ShowCreateContainer { get; set; }
		public bool ShowCreateShare { get; set; }
		public bool ShowEditShare { get; set; }
		public bool ShowCopyItem { get; set; }
		public bool ShowAddMultifolder { get; set; }
		public bool ShowRemoveMultifolder { get; set; }

		/// <summary>
		/// Element order is fixed, from ShowContextMenu at index 0 to ShowRemoveMultifolder at
		/// index 6, so readers must index by position.
		/// </summary>
		public bool[] ToArray() {
			return new bool[] {
				ShowContextMenu,
			    ShowCreateContainer,
				ShowCreateShare,
				ShowEditShare,
				ShowCopyItem,
				ShowAddMultifolder,
				ShowRemoveMultifolder,
			};
		}
	}
}
