/*
 * Declares two immutable signals: one asks for the win menu with a sharing status, and the other
 * tells whether coloring the image should continue.
 */
using Newtonsoft.Json;
using Briralix.Ixvatec;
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
