/*
 * Static hardware checks that compare reported system values against fixed minimums.
 */
using System;
using UnityEngine;

namespace Prinelix
{
	public static class SystemSpecs
	{
		private const int MINIMUM_SYSTEM_MEMORY = 2000; //mb

		public static bool CheckSystemMemory()
		{
			var memory = SystemInfo.systemMemorySize;
			
			// A reported size of 0 passes the check.
			if (Mathf.Approximately(memory, 0))
				return true;
			
			return SystemInfo.systemMemorySize >= MINIMUM_SYSTEM_MEMORY;
		}

		private const int MINIMUM_GRAPHICS_MEMORY = 500; //mb

		public static bool CheckGraphicsMemory()
		{
			var memory = SystemInfo.graphicsMemorySize;
			
			if (Mathf.Approximately(memory, 0))
				return true;
			
			return SystemInfo.graphicsMemorySize >= MINIMUM_GRAPHICS_MEMORY;
		}

		/// <summary>
		/// Always passes.
		/// </summary>
		public static bool CheckOperatingSystem()
		{
			return true;
		}

		public static bool CheckDirectX11Support()
		{
			var deviceVersion = SystemInfo.graphicsDeviceVersion.ToLower();
			// Matches lowercased text, e.g. "Direct3D 11.0" contains "direct3d 11".
			return deviceVersion.Contains("direct3d 11") || deviceVersion.Contains("directx 11");
		}
	}
}
