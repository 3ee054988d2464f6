/*
 * Wraps an ActiveReports report that is either built blank, created by reflection from a type name
 * resolved through Library.getType, or supplied ready-made. Callers use the public activeReport
 * field directly.
 */
using System;

using DataDynamics.ActiveReports;

using lib.util;
namespace lib.info
{
	/// <summary>
	/// Summary description for UIActiveReport.
	/// </summary>
	public class UIActiveReport
	{
		public UIActiveReport():base(){
			activeReport = new DataDynamics.ActiveReports.ActiveReport();
		}

		public UIActiveReport(String a_class_name):base(){
			activeReport = (ActiveReport) Activator.CreateInstance(Library.getType(a_class_name));
		}

		public UIActiveReport(DataDynamics.ActiveReports.ActiveReport a_report):base(){
			activeReport = a_report;
		}

		public ActiveReport activeReport = null;
	}
}
