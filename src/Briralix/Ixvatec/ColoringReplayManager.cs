/*
 * Declares two payload-free signals, one marking a coloring replay start and one its stop.
 */
using UnityEngine;
using Zenject;

namespace Briralix.Ixvatec
{
	public class ColoringReplayPlaySignal
	{
		public ColoringReplayPlaySignal()
		{
		}
	}

	public class ColoringReplayStopSignal
	{
		public ColoringReplayStopSignal()
		{
		}
	}
}
