/*
 * Pushes localized strings for several Infragistics control libraries into each library's string
 * customizer, reading them from resources embedded in this assembly. Each public method loads the
 * resource set for the current UI culture, copies every key and value pair into one customizer,
 * and records success in its own static flag so later calls return at once. The grid, print
 * preview and dock manager methods each run the misc method first, so its strings are applied
 * before theirs.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using System.Threading;
using System.Collections;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.Printing;
using Infragistics.Win.UltraWinDock;
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils
{
	public sealed class Localize
	{
		#region private constructor (non-creatable)

		private Localize()
		{
		}

		#endregion

		#region private section

		/// <summary>
		/// Each flag turns true only after a resource set was found and applied, and none is ever
		/// reset, so a later change of the UI culture does not reapply strings.
		/// </summary>
		private static bool s_misc = false;
		private static bool s_printPreview = false;
		private static bool s_grid = false;
		private static bool s_dockManager = false;

		#endregion

		public static void LocalizeUltraMisc()
		{
			if (s_misc == true)
			{
				return;
			}

			ResourceManager rm = new ResourceManager("Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.UltraWinMisc.strings"
											,typeof(Localize).Assembly);

			// Passing true twice loads the set if it is not yet loaded and lets lookup fall back
			// to parent cultures, so a culture such as fr-CA can take its strings from fr or from
			// the neutral resources.
			ResourceSet rs = rm.GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, true);
			if (rs != null)
			{
				foreach (DictionaryEntry de in rs)
				{
					Infragistics.Win.Misc.Resources.Customizer.SetCustomizedString((String)de.Key, (String)de.Value);
				}

				// Stays false when no set was found, so the next call tries again.
				s_misc = true;
			}
		}

		public static void LocalizeUltraPrintPreview()
		{
			LocalizeUltraMisc();		// make sure ultramisc is localized as well

			if (s_printPreview == true)
			{
				return;
			}

			ResourceManager rm = new ResourceManager("Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.UltraWinPrintPreviewDialog.strings"
								,typeof(Localize).Assembly);

			ResourceSet rs = rm.GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, true);
			if (rs != null)
			{
				foreach (DictionaryEntry de in rs)
				{
					Infragistics.Win.Printing.Resources.Customizer.SetCustomizedString((String)de.Key, (String)de.Value);
				}

				s_printPreview = true;
			}
		}

		public static void LocalizeUltraGrid()
		{
			LocalizeUltraMisc();		// make sure ultramisc is localized as well

			if (s_grid == true)
			{
				return;
			}

			ResourceManager rm = new ResourceManager("Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.UltraWinGrid.strings"
								,typeof(Localize).Assembly);
			ResourceSet rs = rm.GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, true);
			if (rs != null)
			{
				foreach (DictionaryEntry de in rs)
				{
					Infragistics.Win.UltraWinGrid.Resources.Customizer.SetCustomizedString((String)de.Key, (String)de.Value);
				}

				s_grid = true;
			}
		}

		public static void LocalizeUltraDockManager()
		{
			LocalizeUltraMisc();		// make sure ultramisc is localized as well

			if (s_dockManager == true)
			{
				return;
			}

			ResourceManager rm = new ResourceManager("Agilent.MassSpectrometry.DataAnalysis.Quantitative.UIUtils.UltraWinDockManager.strings"
								,typeof(Localize).Assembly);

			ResourceSet rs = rm.GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, true);
			if (rs != null)
			{
				foreach (DictionaryEntry de in rs)
				{
					Infragistics.Win.UltraWinDock.Resources.Customizer.SetCustomizedString((String)de.Key, (String)de.Value);
				}

				s_dockManager = true;
			}
		}
	}
}
