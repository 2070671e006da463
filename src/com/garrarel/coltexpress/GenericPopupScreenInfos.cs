/*
 * Settings for a generic popup: texts, OK and cancel callbacks, which buttons appear, and the
 * previous screen.
 */
using System;

namespace com.garrarel.coltexpress
{
	public class GenericPopupScreenInfos
	{
		public string Title;
		public string Desc;
		public string OkText;
		public string CancelText;
		public Action OKCallback;
		public Action CancelCallback;
		public bool DisplayOkBtn = true;
		public bool DisplayCamcelBtn = true;
		public EScreen PreviousScreen = EScreen.None;
	}
}
