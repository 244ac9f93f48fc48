using Newtonsoft.Json;
using Briralix.Main;
using Briralix.Ixvatec;
using Briralix.Ixvatec.UiWindows;
using UnityEngine;
using Zenject;

namespace Briralix.Ixvatec
{
	public class ShowWinMenuSignal
	{
		public readonly GameEnums.SharingMenuStatus Status;

		public ShowWinMenuSignal(GameEnums.SharingMenuStatus status)
		{
			Status = status;
		}
	}

	public class ContinueColoringImageSignal
	{
		public readonly bool Continue;

		public ContinueColoringImageSignal(bool isContinue)
		{
			Continue = isContinue;
		}
	}
}
