/*
 * Plain data holder for one pigeon's ring and description fields plus its clocking time, with a
 * short text form for display.
 */
using System;


namespace BRADEDEX
{
	//====================================================================================================================
	//====================================================================================================================
	//===
	//=== Pigeon Object
	//===
	//====================================================================================================================
	//====================================================================================================================

	internal class Pigeon {
		private string _s_country;
		private string _s_year;
		private string _s_clubcode;
		private string _s_number;
		private string _s_sex;
		private string _s_color;
		/// <summary>
		/// Keeps default(DateTime) until set, since the constructor assigns nothing.
		/// </summary>
		private DateTime _dt_clocking;
		public string Country {
			get { return _s_country; }
			set { _s_country = value; }
		}
		public string Year {
			get { return _s_year; }
			set { _s_year = value; }
		}
		public string ClubCode {
			get { return _s_clubcode; }
			set { _s_clubcode = value; }
		}
		public string Number {
			get { return _s_number; }
			set { _s_number = value; }
		}
		public string Sex {
			get { return _s_sex; }
			set { _s_sex = value; }
		}
		public string Color {
			get { return _s_color; }
			set { _s_color = value; }
		}
		public DateTime Clocking {
			get { return _dt_clocking; }
			set { _dt_clocking = value; }
		}
		// ---------------------------------- konstrukturen
		public Pigeon() {
		}
		// ---------------------------------------------
		public override string ToString() {
			// Year, Color and Clocking are left out, and null fields concatenate as empty text. A
			// fresh Pigeon yields three spaces, and country BE, club 123, number 456, sex M yields
			// "BE 123 456 M".
			return _s_country + " " + _s_clubcode + " " + _s_number + " " + _s_sex;
		}
		// ---------------------------------------------


	}
}
