/*
 * Holds one race's release data (name, release time, city, place and coordinates kept as unparsed
 * strings) together with the fanciers entered in it, built by setting properties and appending
 * fanciers one at a time.
 */
using System;
using System.Windows.Forms;


namespace BRADEDEX {
	//====================================================================================================================
	//====================================================================================================================
	//===
	//=== PXML Object
	//===
	//====================================================================================================================
	//====================================================================================================================

    internal class PXML {

		private string _s_racename;
		private DateTime _dt_releasedatetime;
		private string _s_city;
		private string _s_place;
		private string _s_latitude;
		private string _s_longitude;
		/// <summary>
		/// Stays null until AddFancier runs or Fanciers is assigned, so readers must handle a null
		/// array.
		/// </summary>
		private Fancier [] _o_fanciers;
		public string Racename {
			get { return _s_racename; }
			set { _s_racename = value; }
		}
		public DateTime Releasedatetime {
			get { return _dt_releasedatetime; }
			set { _dt_releasedatetime = value; }
		}
		public string City {
			get { return _s_city; }
			set { _s_city = value; }
		}
		public string Place {
			get { return _s_place; }
			set { _s_place = value; }
		}
		public string Latitude {
			get { return _s_latitude; }
			set { _s_latitude = value; }
		}
		public string Longitude {
			get { return _s_longitude; }
			set { _s_longitude = value; }
		}
		public Fancier [] Fanciers {
			get { return _o_fanciers; }
			set { _o_fanciers = value; }
		}
		// --------------------------------------------------------------------------------
		public PXML (string racename) {
			_s_racename = racename;
		}
		// --------------------------------------------------------------------------------
		public void AddFancier (Fancier f) {
			// Grows the array by exactly one slot per call, copying the existing entries: from
			// null it becomes length 1, from length 3 it becomes length 4, and the new fancier
			// goes into the last slot.
			Array.Resize (ref _o_fanciers, (_o_fanciers == null ? 0 : _o_fanciers.Length) + 1);
			_o_fanciers[_o_fanciers.Length - 1] = f;
		}
	}
}
