/*
 * Declares four DataTable fields and one static Random for this partial exporter; the constructor
 * assigns none of them.
 */
using System;
using System.Data;
using Business;

namespace Bradelin {
	public partial class JournalExporter : BllDisposable {

		private DataTable firstTable;
		private DataTable foTurnoverTable;
		private DataTable refundTurnoverTable;
		private DataTable fourthTable;


		/// <summary>
		/// Created once and shared by every instance of the class.
		/// </summary>
		private static Random random = new Random();

		public JournalExporter() {
		}
	}
}
