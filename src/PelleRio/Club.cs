/*
 * Loads six related tables (clubs, fanciers, pigeons, flights, arrival flights and arrivals) from
 * one XML file into a DataSet, links them with three relations and exposes them as BindingSources
 * whose child sources follow the parent's current row. The Add and Update methods write rows and
 * return the new row id, -2 when a duplicate or non-unique match is found, or -1 when an exception
 * is caught. Every row change or deletion rewrites the whole DataSet to the current file through
 * the table event handlers. The constructor must set the file name before loading, and it
 * subscribes the handlers only after each table has been loaded. GeneratePXML turns the arrivals
 * of one named race into a flat text file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace PelleRio
{
    /// <summary>
    /// Wrapper class for a dataset.
    /// Encapsulates the ta_club dataset.
    /// It provides commonly used binding sources( like selected fanciers, 
    /// selected flights, etc.)
    /// </summary>
    public class Club
    {
        /// <summary>
        /// Holds all six tables and the three relations; it is the object that WriteXml serialises
        /// on every save, so a table added here but not to this DataSet would never reach the file.
        /// </summary>
        private DataSet _ds_club;
        private DataTable _dt_club;
        private BindingSource _bs_club;

        private DataTable _dt_fancier;
        private BindingSource _bs_fancier;

        private DataTable _dt_pigeon;
        private BindingSource _bs_pigeon;

        private DataTable _dt_flights;
        private BindingSource _bs_flights;

        private DataTable _dt_arrival_flights;
        private BindingSource _bs_arrival_flights;

        private DataTable _dt_arrivals;
        private BindingSource _bs_arrivals;

		/// <summary>
		/// Read by every Get_* loader during construction, used as the autosave target by all row
		/// event handlers, and replaced by SaveAs only after a successful write. Only the empty
		/// string turns autosave off.
		/// </summary>
		private String _s_filename;

        /// <summary>
        /// Returns the live DataSet, so changes made through it also fire the row events and
        /// trigger the autosave.
        /// </summary>
        public DataSet Dataset { get { return _ds_club; } }
        public BindingSource club { get { return _bs_club; } }
        /// <summary>
        /// fancier lists only the children of the club that club currently points at, and pigeon
        /// only the children of the current fancier, because they are built on the ClubFancier and
        /// FancierPigeon relations.
        /// </summary>
        public BindingSource fancier { get { return _bs_fancier; } }
        public BindingSource pigeon { get { return _bs_pigeon; } }
        public BindingSource flights { get { return _bs_flights; } }
        /// <summary>
        /// arrivals follows the current arrival flight through the FlightArrival relation; flights
        /// and arrivals_flights are independent lists over whole tables.
        /// </summary>
        public BindingSource arrivals_flights { get { return _bs_arrival_flights; } }
        public BindingSource arrivals { get { return _bs_arrivals; } }

        /// <summary>
        /// Returns the primary key of the currently selected club.
        /// </summary>
        public int CurrentClubId
        {
            // Yields -1 both when the list is empty (Current is null, so the indexer throws) and
            // when the id cell cannot be converted, so callers cannot tell the two cases apart.
            get
            {
                try
                {
                    return System.Convert.ToInt32(((DataRowView)_bs_club.Current)["id"]);
                }
                catch
                {
                    return -1;
                }
            }
        }
        /// <summary>
        /// Returns the primary key of the currently selected fancier.
        /// </summary>
        public int CurrentFancierId
        {
            // The fancier source only holds fanciers of the current club, so this is -1 whenever
            // the selected club has no fanciers, even if other clubs do.
            get
            {
                try
                {
                    return System.Convert.ToInt32(((DataRowView)_bs_fancier.Current)["id"]);
                }
                catch
                {
                    return -1;
                }
            }
        }
        /// <summary>
        /// Returns the primary key of the currently selected arrival flight.
        /// </summary>
        public int CurrentArrivalFlightId
        {
            // Follows the arrival flight list; AddArrival's first overload relies on it to pick
            // the flight the new arrival belongs to.
            get
            {
                try
                {
                    return System.Convert.ToInt32(((DataRowView)_bs_arrival_flights.Current)["id"]);
                }
                catch
                {
                    return -1;
                }
            }
        }
        /// <summary>
        /// Returns the primary key of the currently selected pigeon.
        /// </summary>
        public int CurrentPigeonId
        {
            // The pigeon source is a child of the fancier source, so changing the current club or
            // fancier changes which pigeon, if any, this returns.
            get
            {
                try
                {
                    return System.Convert.ToInt32(((DataRowView)_bs_pigeon.Current)["id"]);
                }
                catch
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Constructor of the Club class.
        /// It will create the dataset and add tables to the dataset.
        /// Relations between the tables are set.
        /// </summary>
        public Club(string filename)
        {
            // The file name must be stored before the Get_* calls below, since each of them reads
            // this file to fill its table.
            _s_filename = filename;
            _ds_club = new DataSet("ClubManager");
            
            // Handlers are attached only after the table has been filled from the file, so loading
            // does not trigger a rewrite of the same file.
            _dt_club = Get_Clubs();
            _dt_club.RowChanged += new DataRowChangeEventHandler(_dt_club_RowChanged);
            _dt_club.RowDeleted += new DataRowChangeEventHandler(_dt_club_RowDeleted);

            _dt_fancier = Get_Fanciers();
            _dt_fancier.RowChanged += new DataRowChangeEventHandler(_dt_fancier_RowChanged);
            _dt_fancier.RowDeleted += new DataRowChangeEventHandler(_dt_fancier_RowDeleted);

            _dt_pigeon = Get_Pigeons();
            _dt_pigeon.RowChanged += new DataRowChangeEventHandler(_dt_pigeon_RowChanged);
            _dt_pigeon.RowDeleted += new DataRowChangeEventHandler(_dt_pigeon_RowDeleted) ;

            _dt_flights = Get_Flights();
            _dt_flights.RowChanged += new DataRowChangeEventHandler(_dt_flights_RowChanged);
            _dt_flights.RowDeleted += new DataRowChangeEventHandler(_dt_flights_RowDeleted);

            _dt_arrival_flights = Get_Arrival_Flights();
            _dt_arrival_flights.RowChanged += new DataRowChangeEventHandler(_dt_arrival_flights_RowChanged);
            _dt_arrival_flights.RowDeleted += new DataRowChangeEventHandler(_dt_arrival_flights_RowDeleted);

            _dt_arrivals = Get_Arrivals();
            _dt_arrivals.RowChanged += new DataRowChangeEventHandler(_dt_arrivals_RowChanged);
            _dt_arrivals.RowDeleted += new DataRowChangeEventHandler(_dt_arrivals_RowDeleted);

            // The tables must be in the DataSet before the relations are built, because the column
            // lookups below go through Tables by name.
            _ds_club.Tables.Add(_dt_club);
            _ds_club.Tables.Add(_dt_fancier);
            _ds_club.Tables.Add(_dt_pigeon);
            _ds_club.Tables.Add(_dt_flights);
            _ds_club.Tables.Add(_dt_arrival_flights);
            _ds_club.Tables.Add(_dt_arrivals);

            DataColumn dc1_1 = _ds_club.Tables["club"].Columns["id"];
            DataColumn dc1_2 = _ds_club.Tables["fancier"].Columns["club_id"];
            // Creates a parent-child link from club.id to fancier.club_id; both sides are integer
            // columns, because id is AutoIncrement and club_id is declared as int.
            DataRelation dr1 = new DataRelation("ClubFancier", dc1_1, dc1_2);
            _ds_club.Relations.Add(dr1);

            DataColumn dc2_1 = _ds_club.Tables["fancier"].Columns["id"];
            DataColumn dc2_2 = _ds_club.Tables["pigeon"].Columns["fancier_id"];
            DataRelation dr2 = new DataRelation("FancierPigeon", dc2_1, dc2_2);
            _ds_club.Relations.Add(dr2);

            // This relation is the one GeneratePXML walks with GetChildRows to collect the
            // arrivals of each race.
            DataColumn dc3_1 = _ds_club.Tables["arrival_flights"].Columns["id"];
            DataColumn dc3_2 = _ds_club.Tables["arrivals"].Columns["flight_id"];
            DataRelation dr3 = new DataRelation("FlightArrival", dc3_1, dc3_2);
            _ds_club.Relations.Add(dr3);

            // The BindingSources are created after the relations because the child sources use the
            // relation names as their data member; each child shows the rows related to its
            // parent's current row.
            _bs_club = new BindingSource(_ds_club, "club");
            _bs_fancier = new BindingSource(_bs_club, "ClubFancier");
            _bs_pigeon = new BindingSource(_bs_fancier, "FancierPigeon");
           
            _bs_flights = new BindingSource(_ds_club, "flights");
            
            _bs_arrival_flights = new BindingSource(_ds_club, "arrival_flights");
            _bs_arrivals = new BindingSource(_bs_arrival_flights, "FlightArrival");
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a quoted DataTable.Select literal; for
        /// example O'Neil becomes O''Neil. A null stays null and concatenates as an empty string,
        /// giving a filter such as number=''.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Add a club.
        /// A new row is created from the given values and added to the club table.
        /// </summary>
        public int AddClub(string club_id, string name, string address, string zip, string city, string responsible,
            string phone1, string phone2, string email, string pin)
        {
            try
            {
				// NewRow already fills id from the AutoIncrement column, so it can be read after
				// Rows.Add; the Add raises RowChanged, which writes the file once. No uniqueness
				// is set on club_id, so equal club numbers can be added.
				DataRow dr = _ds_club.Tables["club"].NewRow();
				dr["club_id"] = club_id;
				dr["name"] = name;
                dr["address"] = address;
                dr["zip"] = zip;
                dr["city"] = city;
                dr["responsible"] = responsible;
                dr["phone1"] = phone1;
				dr["phone2"] = phone2;
				dr["email"] = email;
				dr["pin"] = pin;
				_ds_club.Tables["club"].Rows.Add(dr);
				return System.Convert.ToInt32(dr["id"]);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Sets the pin of the club with this club_id. Returns 0 on success, -2 unless exactly one
        /// club matches, -1 on an exception.
        /// </summary>
        public int UpdateClub(string club_id,  string pin)
        {
            try
            {
                // Matches on club_id; two clubs with the same club_id give a length of 2 and the
                // method returns -2 without changing either row.
                DataRow[] dr_Club = _ds_club.Tables["club"].Select("club_id='" + EscapeFilterValue(club_id) + "'");
                // Exactly one match is required: zero or several matches both return -2, and on a
                // single match the assignment raises RowChanged and the file is rewritten.
                if (dr_Club.Length == 1)               
                    dr_Club[0]["pin"] = pin; 
                else
                    return -2;
            }
            catch
            {
                return -1;
            }
            return 0 ;
        }

        /// <summary>
        /// Add a fancier.
        /// A new row is created from the given values.
        /// The fancier will be added to the currently selected club.
        /// </summary>
        public int AddFancier(string fanciernumber, string name, string address,
            string zip, string city, string country, string phone1, string phone2, string email,
            string clock_serial, string lat, string lon)
        {
            try
            {
                DataRow dr = _ds_club.Tables["fancier"].NewRow();
                // The new fancier belongs to whatever club is current in the club binding source;
                // when none is selected, -1 is written as the club id.
                dr["club_id"] = CurrentClubId.ToString();
                dr["fanciernumber"] = fanciernumber;
                dr["name"] = name;
                dr["address"] = address;
                dr["zip"] = zip;
                dr["city"] = city;
                dr["country"] = country;
                dr["phone1"] = phone1;
                dr["phone2"] = phone2;
                dr["email"] = email;
                dr["clock_serial"] = clock_serial;
                dr["lat"] = lat;
                dr["lon"] = lon;
                // Adding the row raises RowChanged, so the new fancier is written to the file
                // before the id is returned.
                _ds_club.Tables["fancier"].Rows.Add(dr);
                return System.Convert.ToInt32(dr["id"]);
            }
            catch
            {
                return -1;
            }
        }
        /// <summary>
        /// Add pigeon.
        /// A new row is created from the given values.
        /// The pigeon will be added to the currently selected fancier.
        /// </summary>
        public int AddPigeon(string number,
            bool female, string el_ring, string el_uid, string datetime)
        {

            // Null ring values are stored as empty strings so the string columns hold text rather
            // than a null.
            if (el_ring == null)
                el_ring = string.Empty;
            if (el_uid == null)
                el_uid = string.Empty;

            try
            {
                // The duplicate check runs over all pigeons, not only the current fancier's,
                // matching the Unique constraint on number; returning -2 here avoids the
                // ConstraintException that Rows.Add would raise.
                if (_ds_club.Tables["pigeon"].Select("number='" + EscapeFilterValue(number) + "'").Length == 0)
                {
                    DataRow dr = _ds_club.Tables["pigeon"].NewRow();
                    // Ties the pigeon to the current fancier of the fancier source; with no
                    // fancier selected the id written is -1.
                    dr["fancier_id"] = CurrentFancierId.ToString();
                    dr["number"] = number;
                    dr["female"] = female;
                    dr["el_ring"] = el_ring;
                    dr["el_uid"] = el_uid;
                    // linkingDateTime is a DateTime column, so the string is converted on
                    // assignment; text that cannot be parsed throws and the method returns -1.
                    dr["linkingDateTime"] = datetime;
                    _ds_club.Tables["pigeon"].Rows.Add(dr);
                    return System.Convert.ToInt32(dr["id"]);
                }
                else
                    return -2;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Looks up the pigeon by number and returns -2 unless exactly one row matches.
        /// </summary>
        public int UpdatePigeon(string number, bool female, string el_ring, string el_uid, string dateTime)
        {
            try
            {
                // Each of the four assignments raises RowChanged on its own, so the file is
                // written four times per update.
                DataRow[] pigeonRows = _ds_club.Tables["pigeon"].Select("number='" + EscapeFilterValue(number) + "'");
                // Only the four listed columns change; number is the lookup key and fancier_id is
                // left as it was, so this cannot move a pigeon to another fancier.
                if (pigeonRows.Length == 1)
                {
                    pigeonRows[0]["female"] = female;
                    pigeonRows[0]["el_ring"] = el_ring;
                    pigeonRows[0]["el_uid"] = el_uid;
                    pigeonRows[0]["linkingDateTime"] = dateTime;
                }
                else
                    return -2;
            }
            catch
            {
                return -1;
            }
            return 0;
        }

        public int AddArivalFlight(string name, string code)
        {
            try
            {
                // Only the name and code columns are set; all other columns of the arrival flight
                // stay empty.
                DataRow dr = _ds_club.Tables["arrival_flights"].NewRow();
                dr["name"] = name;
                dr["code"] = code;
                // Adding the row raises RowChanged and writes the file; the returned id is the
                // AutoIncrement value given by NewRow.
                _ds_club.Tables["arrival_flights"].Rows.Add(dr);
                return System.Convert.ToInt32(dr["id"]);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Fills the clock and club-system details of an arrival flight but leaves name empty;
        /// GeneratePXML selects arrival flights only by name, so it does not pick up a row added
        /// here while name stays empty.
        /// </summary>
        public int AddArivalFlight(string raceId, string raceCode, string clubId,
            string fancierLicence, string fancierName, DateTime dateTimeBasketMaster,
            DateTime dateTimeBasketClock, DateTime dateTimeEvaluateMaster,
            DateTime dateTimeEvaluateClock, string loftClockInfo, string loftClockType, string loftClockVendor,
            string loftClockVersion, string clubSystemSerialNumber, string clubSystemDeviceType,
            string clubSystemSoftwareVersion)
        {
            try
            {
                DataRow dr = _ds_club.Tables["arrival_flights"].NewRow();
                dr["raceId"] = raceId;
                dr["code"] = raceCode;
                // club_id is a plain string column in arrival_flights and takes part in no
                // relation, so any text is accepted here.
                dr["club_id"] = clubId;
                dr["fanciernumber"] = fancierLicence;
                dr["fancier_name"] = fancierName;
                dr["dateTimeBasketMaster"] = dateTimeBasketMaster;
                dr["dateTimeBasketClock"] = dateTimeBasketClock;
                dr["dateTimeEvaluateMaster"] = dateTimeEvaluateMaster;
                dr["dateTimeEvaluateClock"] = dateTimeEvaluateClock;
                dr["loftClockInfo"] = loftClockInfo;
                dr["loftClockType"] = loftClockType;
                dr["loftClockVendor"] = loftClockVendor;
                dr["loftClockVersion"] = loftClockVersion;
                dr["clubSystemName"] = clubSystemSerialNumber;
                dr["clubSystemType"] = clubSystemDeviceType;
                dr["clubSystemSwVersion"] = clubSystemSoftwareVersion;
                // This column is always given the same fixed literal rather than a parameter
                // value.
                dr["clubSystemVendor"] = "BRADEDEX";
                
                _ds_club.Tables["arrival_flights"].Rows.Add(dr);
                return System.Convert.ToInt32(dr["id"]);
            }
            catch
            {
                return -1;
            }
        }

        public int AddFlight(string name, string code)
        {
            try
            {
                // code is Unique in the flights table, so a second flight with the same code
                // throws a ConstraintException and -1 is returned; datetime stays DBNull, which
                // makes GeneratePXML write empty date tags.
                DataRow dr = _ds_club.Tables["flights"].NewRow();
                dr["name"] = name;
                dr["code"] = code;
                _ds_club.Tables["flights"].Rows.Add(dr);
                return System.Convert.ToInt32(dr["id"]);
            }
            catch
            {
                return -1;
            }
        }

        public int AddFlight(string name, string code, string Lat, string Lon, string Place, string Country)
        {
            try
            {
                DataRow dr = _ds_club.Tables["flights"].NewRow();
                dr["name"] = name;
                dr["code"] = code;
                dr["lat"] = Lat;
                dr["lon"] = Lon;
                dr["place"] = Place;
                dr["country"] = Country;
                // Setting MinValue makes the cell non-empty, so GeneratePXML writes year 1, month
                // 1, day 1, hour 0, minute 0 and second 0 instead of empty tags.
                dr["datetime"] = DateTime.MinValue;
                _ds_club.Tables["flights"].Rows.Add(dr);
                return System.Convert.ToInt32(dr["id"]);
            }
            catch
            {
                return -1;
            }
        }

        public int AddArrival(string code, string clubnumber, string fanciername,
            string fanciernumber, string XCoordinates, string YCoordinates, 
            string el_ring, string pigeonnumber,
            int position_cat1, int position_cat2, int position_cat3, int position_cat4,
            DateTime arrival, int evaluation, int basketing, string rc)
        {
            try
            {
                // The row is filled while still detached, so the duplicate check below cannot
                // match the row itself; if the check fails the row is simply never added.
                DataRow dr = _ds_club.Tables["arrivals"].NewRow();
                // The arrival is attached to the arrival flight that is current in its binding
                // source; with no selection -1 is stored.
                dr["flight_id"] = CurrentArrivalFlightId;
                dr["code"] = code;
                dr["clubnumber"] = clubnumber;
                dr["fanciername"] = fanciername;
                dr["fanciernumber"] = fanciernumber;
                dr["coordx"] = XCoordinates;
                dr["coordy"] = YCoordinates;
                dr["el_ring"] = el_ring;
                dr["pigeonnumber"] = pigeonnumber;
                dr["position_cat1"] = position_cat1;
                dr["position_cat2"] = position_cat2;
                dr["position_cat3"] = position_cat3;
                dr["position_cat4"] = position_cat4;
                dr["arrival"] = arrival;
                dr["evaluation"] = evaluation;
                dr["basketing"] = basketing;
                dr["rc"] = rc;
                // Pridavame len ak este nie je!!!
                if (_ds_club.Tables["arrivals"].Select("arrival='" + arrival.ToString("o") + "' AND pigeonnumber='" + EscapeFilterValue(pigeonnumber) + "' AND code='" + EscapeFilterValue(code) + "' AND basketing='" + basketing.ToString() + "'").Length == 0)
                {
                    // Reached only when no existing arrival has the same arrival time, pigeon
                    // number, code and basketing value; basketing is an int column, so the quoted
                    // number in the filter is converted for the comparison.
                    _ds_club.Tables["arrivals"].Rows.Add(dr);
                    return System.Convert.ToInt32(dr["id"]);
                }
                else
                    return -2;
            }
            catch
            {
                return -1;
            }
        }

        public int AddArrival(int flightId, string fedBand, string elBand, string SecretNumber,
           int basketingOrder,
            DateTime arrivalDateTime, 
            string arrivalTZD, int position_cat1, int position_cat2, int position_cat3, int position_cat4,
            string rc, int evaluation)
        {
            try
            {
                DataRow dr = _ds_club.Tables["arrivals"].NewRow();
                // Unlike the other overload, the flight is given by the caller and not taken from
                // the current selection.
                dr["flight_id"] = flightId;
                dr["pigeonnumber"] = fedBand;
                dr["el_ring"] = elBand;
                dr["secretNumber"] = SecretNumber;
                dr["position_cat1"] = position_cat1;
                dr["position_cat2"] = position_cat2;
                dr["position_cat3"] = position_cat3;
                dr["position_cat4"] = position_cat4;
                dr["arrival"] = arrivalDateTime;
                dr["arrivalTZD"] = arrivalTZD;
                dr["evaluation"] = evaluation;
                dr["basketing"] = basketingOrder;
                dr["rc"] = rc;
                // Here a duplicate is any arrival with the same time and pigeon number, whatever
                // its flight, so the same pigeon cannot be recorded twice at one instant even for
                // different flights.
                if (_ds_club.Tables["arrivals"].Select("arrival='" + arrivalDateTime.ToString("o") + "' AND pigeonnumber='" + EscapeFilterValue(fedBand) + "'").Length == 0)
                {
                    _ds_club.Tables["arrivals"].Rows.Add(dr);
                    return System.Convert.ToInt32(dr["id"]);
                }
                else
                    return -2;
            }
            catch (Exception ex)
            {
                // Prints the whole exception including its stack trace, where the other methods
                // print nothing or only the message.
                System.Console.WriteLine(ex.ToString());
                return -1;
            }
        }
       

        public bool SaveAs(string filename)
        {
            try
            {
                // The stored file name changes only after WriteXml succeeds, so a failed SaveAs
                // leaves autosave writing to the previous file.
                _ds_club.WriteXml(filename);
				_s_filename = filename;
                return true;
            }
            catch 
            {
                return false;
            }
        }

		public bool Save()
		{
			try
			{
				// Writes to the file name from the constructor or the last successful SaveAs; an
				// empty name makes WriteXml throw, which returns false.
				_ds_club.WriteXml(_s_filename);
				return true;
			}
			catch 
			{
				return false;
			}
		}

        /// <summary>
        /// Every handler below works the same way: any row change or deletion in its table rewrites
        /// the full DataSet. Errors are only printed, so a failed write never undoes or blocks the
        /// row change that caused it.
        /// </summary>
        private void _dt_club_RowChanged(Object sender, DataRowChangeEventArgs e )
        {
            try
            {
				if (_s_filename != "")
					_ds_club.WriteXml(_s_filename);
            }
            catch(Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// A pigeon deletion saves the whole DataSet like any other change, not only the pigeon
        /// table.
        /// </summary>
        private void _dt_pigeon_RowDeleted(Object sender, DataRowChangeEventArgs e)
        {
            try
            {
                if (_s_filename != "")
                    _ds_club.WriteXml(_s_filename);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        private void _dt_pigeon_RowChanged(Object sender, DataRowChangeEventArgs e)
        {
            try
            {
                if (_s_filename != "")
                    _ds_club.WriteXml(_s_filename);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        private void _dt_fancier_RowDeleted(Object sender, DataRowChangeEventArgs e)
        {
            try
            {
                if (_s_filename != "")
                    _ds_club.WriteXml(_s_filename);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        private void _dt_fancier_RowChanged(Object sender, DataRowChangeEventArgs e)
        {
            try
            {
                if (_s_filename != "")
                    _ds_club.WriteXml(_s_filename);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Deleting a club rewrites the file just as a change does; no handler here removes the
        /// club's fanciers.
        /// </summary>
        private void _dt_club_RowDeleted(Object sender, DataRowChangeEventArgs e)
        {
            try
            {
                if (_s_filename != "")
                    _ds_club.WriteXml(_s_filename);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        private void _dt_arrival_flights_RowDeleted(Object sender, DataRowChangeEventArgs e)
        {
            try
            {
                if (_s_filename != "")
                    _ds_club.WriteXml(_s_filename);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        private void _dt_arrival_flights_RowChanged(Object sender, DataRowChangeEventArgs e)
        {
            try
            {
                if (_s_filename != "")
                    _ds_club.WriteXml(_s_filename);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        private void _dt_flights_RowDeleted(Object sender, DataRowChangeEventArgs e)
        {
            try
            {
                if (_s_filename != "")
                    _ds_club.WriteXml(_s_filename);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        private void _dt_flights_RowChanged(Object sender, DataRowChangeEventArgs e)
        {
            try
            {
                if (_s_filename != "")
                    _ds_club.WriteXml(_s_filename);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        private void _dt_arrivals_RowDeleted(Object sender, DataRowChangeEventArgs e)
        {
            try
            {
                if (_s_filename != "")
                    _ds_club.WriteXml(_s_filename);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Arrivals added by either AddArrival overload pass through here once per Rows.Add.
        /// </summary>
        private void _dt_arrivals_RowChanged(Object sender, DataRowChangeEventArgs e)
        {
            try
            {
                if (_s_filename != "")
                    _ds_club.WriteXml(_s_filename);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Apart from id, whose AutoIncrement setting makes it an integer key, all club columns are
        /// untyped text with empty-string defaults, so unset fields are saved as empty text.
        /// </summary>
        private DataTable Get_Clubs()
        {
            DataTable dt = new DataTable("club");
			dt.Columns.Add("id");
			dt.Columns.Add("club_id");
			dt.Columns.Add("name");
            dt.Columns.Add("address");
            dt.Columns.Add("zip");
            dt.Columns.Add("city");
            dt.Columns.Add("responsible");
            dt.Columns.Add("phone1");
            dt.Columns.Add("phone2");
			dt.Columns.Add("email");
			dt.Columns.Add("pin");

			dt.PrimaryKey = new DataColumn[]{dt.Columns["id"]};
			dt.Columns["id"].ReadOnly = true;
			dt.Columns["id"].AutoIncrement = true;
			dt.Columns["id"].Unique = true;
			dt.Columns["club_id"].DefaultValue = "";
			dt.Columns["name"].DefaultValue = "";
			dt.Columns["address"].DefaultValue = "";
            dt.Columns["zip"].DefaultValue = "";
            dt.Columns["city"].DefaultValue = "";
            dt.Columns["responsible"].DefaultValue = "";
            dt.Columns["phone1"].DefaultValue = "";
            dt.Columns["phone2"].DefaultValue = "";
			dt.Columns["email"].DefaultValue = "";
			dt.Columns["pin"].DefaultValue = "";

            // Let's import the data from the file
            try
            {
                DataSet tmp_ds = new DataSet();
                // ReadXml here infers its own schema from the file, and each row is copied into
                // the typed table by position through ItemArray. If the file is missing or has no
                // club rows, the exception is printed and the table starts empty.
                tmp_ds.ReadXml(_s_filename);
                foreach (DataRow dr in tmp_ds.Tables["club"].Rows)
                    dt.Rows.Add(dr.ItemArray);
                tmp_ds.Tables.Remove(dt);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            return dt;
        }

        private DataTable Get_Fanciers()
        {
            DataTable dt = new DataTable("fancier");
            dt.Columns.Add("id");
            // club_id is typed int so it matches the integer club id in the ClubFancier relation.
            dt.Columns.Add("club_id", typeof(int));
            dt.Columns.Add("fanciernumber");
            dt.Columns.Add("name");
            dt.Columns.Add("address");
            dt.Columns.Add("zip");
            dt.Columns.Add("city");
            dt.Columns.Add("country");
            dt.Columns.Add("phone1");
            dt.Columns.Add("phone2");
            dt.Columns.Add("email");
            dt.Columns.Add("clock_serial");
            dt.Columns.Add("lat");
            dt.Columns.Add("lon");

            dt.PrimaryKey = new DataColumn[] { dt.Columns["id"] };
            dt.Columns["id"].ReadOnly = true;
            dt.Columns["id"].AutoIncrement = true;
            dt.Columns["id"].Unique = true;
            dt.Columns["fanciernumber"].DefaultValue = "";
            dt.Columns["name"].DefaultValue = "";
            dt.Columns["address"].DefaultValue = "";
            dt.Columns["zip"].DefaultValue = "";
            dt.Columns["city"].DefaultValue = "";
            dt.Columns["country"].DefaultValue = "";
            dt.Columns["phone1"].DefaultValue = "";
            dt.Columns["phone2"].DefaultValue = "";
            dt.Columns["email"].DefaultValue = "";
            dt.Columns["clock_serial"].DefaultValue = "";
            dt.Columns["lat"].DefaultValue = "";
            dt.Columns["lon"].DefaultValue = "";

            // Let's import the data from the file
            try
            {
                DataSet tmp_ds = new DataSet();
                tmp_ds.ReadXml(_s_filename);
                foreach (DataRow dr in tmp_ds.Tables["fancier"].Rows)
                    dt.Rows.Add(dr.ItemArray);
                tmp_ds.Tables.Remove(dt);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            return dt;
        }

        private DataTable Get_Pigeons()
        {
            DataTable dt = new DataTable("pigeon");
            dt.Columns.Add("id");
            dt.Columns.Add("fancier_id", typeof(int));
            dt.Columns.Add("number");
            dt.Columns.Add("female", typeof(bool));
            dt.Columns.Add("el_ring");
            dt.Columns.Add("el_uid");
            dt.Columns.Add("linkingDateTime");
            // The type is changed after Add but before any row exists, which a DataColumn allows.
            dt.Columns["linkingDateTime"].DataType = typeof(System.DateTime);
            
            dt.PrimaryKey = new DataColumn[] { dt.Columns["id"] };
            dt.Columns["id"].ReadOnly = true;
            dt.Columns["id"].AutoIncrement = true;
            dt.Columns["id"].Unique = true;
            dt.Columns["number"].DefaultValue = "";
            dt.Columns["female"].DefaultValue = false;
            dt.Columns["el_ring"].DefaultValue = "";
            dt.Columns["el_uid"].DefaultValue = "";
            dt.Columns["linkingDateTime"].DefaultValue = DateTime.MinValue;

            // Makes pigeon numbers unique across the whole table, which AddPigeon checks for
            // itself before adding.
            dt.Columns["number"].Unique = true;

            // Let's import the data from the file
            try
            {
                DataSet tmp_ds = new DataSet();
                tmp_ds.ReadXml(_s_filename);
                foreach (DataRow dr in tmp_ds.Tables["pigeon"].Rows)
                    dt.Rows.Add(dr.ItemArray);
                tmp_ds.Tables.Remove(dt);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            return dt;
        }

        /// <summary>
        /// Defines the flight list: code is unique and datetime is a real DateTime column, which
        /// GeneratePXML reads as the race start.
        /// </summary>
        private DataTable Get_Flights()
        {
            DataTable dt = new DataTable("flights");
            dt.Columns.Add("id");
            dt.Columns.Add("name");
            dt.Columns.Add("code");
            dt.Columns.Add("lat");
            dt.Columns.Add("lon");
            dt.Columns.Add("datetime", typeof(System.DateTime));
            dt.Columns.Add("place");
            dt.Columns.Add("country");

            dt.PrimaryKey = new DataColumn[] { dt.Columns["id"] };
            dt.Columns["id"].ReadOnly = true;
            dt.Columns["id"].AutoIncrement = true;
            dt.Columns["id"].Unique = true;
            dt.Columns["name"].DefaultValue = "";
            dt.Columns["code"].DefaultValue = "";
            // Two flights can never share a code; this also applies to rows copied in from the
            // file below.
            dt.Columns["code"].Unique = true;
            dt.Columns["lat"].DefaultValue = "";
            dt.Columns["lon"].DefaultValue = "";
            dt.Columns["place"].DefaultValue = "";
            dt.Columns["country"].DefaultValue = "";

            // Let's import the data from the file
            try
            {
                // The file is read into a copy of this table, so columns left out of a row (null
                // values) do not shift the later values of ItemArray.
                DataSet tmp_ds = new DataSet();
                tmp_ds.Tables.Add(dt.Clone());
                // Constraints are off only in the temporary copy, so the file is read even with
                // repeated codes; the Rows.Add into dt still enforces them and stops the import at
                // the first clash.
                tmp_ds.EnforceConstraints = false;
                tmp_ds.ReadXml(_s_filename);
                foreach (DataRow dr in tmp_ds.Tables["flights"].Rows)
                    dt.Rows.Add(dr.ItemArray);
                tmp_ds.Tables.Remove(dt);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            return dt;
        }

        private DataTable Get_Arrival_Flights()
        {
            DataTable dt;
            dt = new DataTable("arrival_flights");
            // id is typed int here so it matches the int flight_id column of arrivals in the
            // FlightArrival relation.
            dt.Columns.Add("id", typeof(int));
            dt.Columns.Add("code");
            dt.Columns.Add("fancier_name");
            dt.Columns.Add("club_id");
            dt.Columns.Add("fanciernumber");
            dt.Columns.Add("dateTimeBasketMaster", typeof(DateTime));
            dt.Columns.Add("dateTimeBasketClock", typeof(DateTime));
            dt.Columns.Add("dateTimeEvaluateMaster", typeof(DateTime));
            dt.Columns.Add("dateTimeEvaluateClock", typeof(DateTime));
            dt.Columns.Add("raceId", typeof(string));
            dt.Columns.Add("loftClockInfo");
            dt.Columns.Add("loftClockType");
            dt.Columns.Add("loftClockVendor");
            dt.Columns.Add("loftClockVersion");
            dt.Columns.Add("clubSystemName");
            dt.Columns.Add("clubSystemType");
            dt.Columns.Add("clubSystemVendor");
            dt.Columns.Add("clubSystemSwVersion");
            dt.Columns.Add("name");

            dt.PrimaryKey = new DataColumn[] { dt.Columns["id"] };
            dt.Columns["id"].ReadOnly = true;
            dt.Columns["id"].AutoIncrement = true;
            dt.Columns["id"].Unique = true;
            dt.Columns["code"].DefaultValue = "";
            dt.Columns["code"].DefaultValue = ""; 
            
            try
            {
                DataSet tmp_ds = new DataSet();
                // The cloned schema makes ReadXml fill the arrival flight columns with their
                // declared types, including the four DateTime columns.
                tmp_ds.Tables.Add(dt.Clone());
                tmp_ds.EnforceConstraints = false;
                tmp_ds.ReadXml(_s_filename);
                
                if (tmp_ds.Tables["arrival_flights"] != null)
                {
                    foreach (DataRow dr in tmp_ds.Tables["arrival_flights"].Rows)
                        dt.Rows.Add(dr.ItemArray  );
                    tmp_ds.Tables.Remove(dt);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            return dt;
        }

        private DataTable Get_Arrivals()
        {
            DataTable dt = new DataTable("arrivals");
            dt.Columns.Add("id");
            // flight_id is int to match the arrival flight id for the FlightArrival relation.
            dt.Columns.Add("flight_id", typeof(int));
            dt.Columns.Add("el_ring");
            dt.Columns.Add("secretNumber");
            dt.Columns.Add("pigeonnumber");
            dt.Columns.Add("position_cat1");
            dt.Columns.Add("position_cat2");
            dt.Columns.Add("position_cat3");
            dt.Columns.Add("position_cat4");
            // arrival is a DateTime column; the AddArrival duplicate checks put it into the filter
            // as round-trip ("o") text, which keeps the milliseconds.
            dt.Columns.Add("arrival", typeof(DateTime));
            dt.Columns.Add("arrivalTZD");
            // basketing and evaluation are int columns, so AddArrival's filter value basketing='3'
            // is converted to a number before comparing.
            dt.Columns.Add("basketing", typeof(int));
            dt.Columns.Add("evaluation", typeof(int));
            dt.Columns.Add("rc");
            dt.Columns.Add("code");
            dt.Columns.Add("clubnumber");
            dt.Columns.Add("fanciername");
            dt.Columns.Add("fanciernumber");
            dt.Columns.Add("coordx");
            dt.Columns.Add("coordy");

            dt.PrimaryKey = new DataColumn[] { dt.Columns["id"] };
            dt.Columns["id"].ReadOnly = true;
            dt.Columns["id"].AutoIncrement = true;
            dt.Columns["id"].Unique = true;
            try
            {
                DataSet tmp_ds = new DataSet();
                // As with the flights, the file is read against a copy of this schema so the
                // DateTime and int columns are parsed with their declared types.
                tmp_ds.Tables.Add(dt.Clone());
                tmp_ds.EnforceConstraints = false;
                tmp_ds.ReadXml(_s_filename);

                if (tmp_ds.Tables["arrivals"] != null)
                {
                    foreach (DataRow dr in tmp_ds.Tables["arrivals"].Rows)
                        dt.Rows.Add(dr.ItemArray);
                    tmp_ds.Tables.Remove(dt);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            

            return dt;
        }

        // This method generates pxml output for the specific race
        public void GeneratePXML(string RaceName, string Filename)
        {
            // Builds the whole output as one string and writes it at the end; nothing is written
            // when an exception escapes the loop.
            string c_PXML="";

            DataRow[] RaceRows;
            // Each arrival flight row whose name equals RaceName produces one race element; with
            // no match the file is written empty.
            RaceRows = _dt_arrival_flights.Select("name = '" + EscapeFilterValue(RaceName) + "'");
            for (int i = 0; i < RaceRows.Length; i++)
            {
                c_PXML += "<race>\n";

                // The start time comes from the first flights row with the same name; a DBNull
                // datetime gives an empty string, so the else branch writes empty date tags.
                DataRow[] FlightsRows = _dt_flights.Select("name='" + EscapeFilterValue(RaceName) + "'");
                if (FlightsRows.Length != 0 && FlightsRows[0]["datetime"].ToString() != "")
                {
                    try
                    {
                        c_PXML += "<year>" + Convert.ToDateTime(FlightsRows[0]["datetime"]).Year.ToString() + "</year>\n";
                        c_PXML += "<month>" + Convert.ToDateTime(FlightsRows[0]["datetime"]).Month.ToString() + "</month>\n";
                        c_PXML += "<day>" + Convert.ToDateTime(FlightsRows[0]["datetime"]).Day.ToString() + "</day>\n";
                        c_PXML += "<hour>" + Convert.ToDateTime(FlightsRows[0]["datetime"]).Hour.ToString() + "</hour>\n";
                        c_PXML += "<minute>" + Convert.ToDateTime(FlightsRows[0]["datetime"]).Minute.ToString() + "</minute>\n";
                        c_PXML += "<second>" + Convert.ToDateTime(FlightsRows[0]["datetime"]).Second.ToString() + "</second>\n";
                    }
                    catch { }
                }
                else
                {
                    c_PXML += "<year></year>\n";
                    c_PXML += "<month></month>\n";
                    c_PXML += "<day></day>\n";
                    c_PXML += "<hour></hour>\n";
                    c_PXML += "<minute></minute>\n";
                    c_PXML += "<second></second>\n";
                }

                c_PXML += "<City>" + RaceName + "</City>\n";
                c_PXML += "<Place></Place>\n";
                c_PXML += "<Latitude></Latitude>\n";
                c_PXML += "<Longitude></Longitude>\n";

                DataRow[] ArrivalRows;
                // Collects the arrivals linked to this race through the FlightArrival relation, in
                // the table's order.
                ArrivalRows = RaceRows[i].GetChildRows("FlightArrival");

                string fanciernumber = "";

                // Arrivals are grouped by runs of equal fanciernumber. For fanciernumbers A, A, B,
                // A the output is fancier A with two pigeons, fancier B with one, then a second
                // fancier A with one, because grouping only compares with the previous row.
                for (int x = 0; x < ArrivalRows.Length; x++)
                {
                    // An arrival whose fanciernumber is empty or DBNull equals the initial empty
                    // value, so no fancier element opens for it and its pigeon element is written
                    // on its own.
                    if ((fanciernumber != ArrivalRows[x]["fanciernumber"].ToString()))
                    {
                        if (fanciernumber != "")
                            c_PXML += "</fancier>";
                        fanciernumber = ArrivalRows[x]["fanciernumber"].ToString();
                        c_PXML += "<fancier>\n";

                        c_PXML += "<FirstName>" + ArrivalRows[x]["fanciername"].ToString() + "</FirstName>\n";
                        c_PXML += "<SecondName></SecondName>\n";
                        c_PXML += "<DeviceName></DeviceName>\n";
                        c_PXML += "<Street></Street>\n";
                        c_PXML += "<Zip></Zip>\n";
                        c_PXML += "<City></City>\n";
                        c_PXML += "<Country></Country>\n";
                        c_PXML += "<Email></Email>\n";
                        c_PXML += "<Phone></Phone>\n";
                        // NUL characters are stripped from the coordinate and position text before
                        // they go into the output.
                        c_PXML += "<Longitude>" + ArrivalRows[x]["coordx"].ToString().Replace("\0", "") + "</Longitude>\n";
                        c_PXML += "<Latitude>" + ArrivalRows[x]["coordy"].ToString().Replace("\0", "") + "</Latitude>\n";
                        c_PXML += "<ClubNumber>" + ArrivalRows[x]["clubnumber"].ToString() + "</ClubNumber>\n";
                    }

                    c_PXML += "<pigeon>\n";
                    c_PXML += "<Pigeonnumber>" + ArrivalRows[x]["pigeonnumber"].ToString() + "</Pigeonnumber>\n";
                    c_PXML += "<elid>" + ArrivalRows[x]["el_ring"].ToString() + "</elid>\n";
                    c_PXML += "<Position>" + ArrivalRows[x]["position_cat1"].ToString().Replace("\0", "") + "</Position>\n";
                    c_PXML += "<Nomination>" + ArrivalRows[x]["basketing"].ToString() + "</Nomination>\n";
                    // Each clock part is read from the DateTime in the arrival column; a DBNull
                    // arrival makes Convert.ToDateTime return MinValue, giving year 1.
                    c_PXML += "<ClockingYear>" + Convert.ToDateTime(ArrivalRows[x]["arrival"]).Year.ToString() + "</ClockingYear>\n";
                    c_PXML += "<ClockingMonth>" + Convert.ToDateTime(ArrivalRows[x]["arrival"]).Month.ToString() + "</ClockingMonth>\n";
                    c_PXML += "<ClockingDay>" + Convert.ToDateTime(ArrivalRows[x]["arrival"]).Day.ToString() + "</ClockingDay>\n";
                    c_PXML += "<ClockingHour>" + Convert.ToDateTime(ArrivalRows[x]["arrival"]).Hour.ToString() + "</ClockingHour>\n";
                    c_PXML += "<ClockingMinute>" + Convert.ToDateTime(ArrivalRows[x]["arrival"]).Minute.ToString() + "</ClockingMinute>\n";
                    c_PXML += "<ClockingSecond>" + Convert.ToDateTime(ArrivalRows[x]["arrival"]).Second.ToString() + "</ClockingSecond>\n";
                    // The value written is the milliseconds divided by 10 with integer division;
                    // for an arrival at 12:30:05.456 this gives 45.
                    c_PXML += "<ClockingTenth>" + (Convert.ToDateTime(ArrivalRows[x]["arrival"]).Millisecond/10).ToString() + "</ClockingTenth>\n";
                    c_PXML += "</pigeon>\n";
                }

                // Closes the last open fancier group; it is skipped only when no fancier element
                // was opened for the race.
                if (fanciernumber != "")
                    c_PXML += "</fancier>\n";
                c_PXML += "</race>\n";

            }
            // The same text is printed to the console and then written to Filename, replacing any
            // existing file.
            System.Console.WriteLine(c_PXML);
            System.IO.File.WriteAllText(Filename, c_PXML);
        }


    }
}
