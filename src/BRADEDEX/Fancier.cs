using System;

namespace BRADEDEX
{
    /// <summary>
    /// Fancier class to store some necessary informations of the current fancier.
    /// </summary>
    class Fancier
    {
        /// <summary>
        /// Internal to BRADEDEX; distinct from the web service Fancier with the same name in the
        /// global namespace.
        /// </summary>
        private string _s_number;
        private string _s_firstname;
        private string _s_secondname;
        private string _s_devicename;
        private string _s_street;
        private string _s_zip;
        private string _s_city;
        private string _s_country;
        private string _s_email;
        private string _s_phone;
        private string _s_longitude;
        private string _s_latitude;
        private string _s_clubnumber;
        /// <summary>
        /// Null until the first AddPigeon or a set of Pigeons; readers must allow for null.
        /// </summary>
        private Pigeon[] _o_pigeons;

        public string Number { get { return _s_number; } set { _s_number = value; } }
        public string FirstName { get { return _s_firstname; } set { _s_firstname = value; } }
        /// <summary>
        /// Backed by _s_secondname; ToString uses it as the surname.
        /// </summary>
        public string LastName { get { return _s_secondname; } set { _s_secondname = value; } }
        public string DeviceName { get { return _s_devicename; } set { _s_devicename = value; } }
        public string Street { get { return _s_street; } set { _s_street = value; } }
        public string Zip { get { return _s_zip; } set { _s_zip = value; } }
        public string City { get { return _s_city; } set { _s_city = value; } }
        public string Country { get { return _s_country; } set { _s_country = value; } }
        public string Email { get { return _s_email; } set { _s_email = value; } }
        public string Phone { get { return _s_phone; } set { _s_phone = value; } }
        public string Longitude { get { return _s_longitude; } set { _s_longitude = value; } }
        public string Latitude { get { return _s_latitude; } set { _s_latitude = value; } }
        public string Clubnumber { get { return _s_clubnumber; } set { _s_clubnumber = value; } }
        /// <summary>
        /// Returns the array itself, so changes a caller makes to its elements show up here.
        /// </summary>
        public Pigeon[] Pigeons { get { return _o_pigeons; } set { _o_pigeons = value; } }

        public Fancier()
        {
        }

        /// <summary>
        /// Add a new pigeon to the fancier
        /// </summary>
        /// <param name="p">New pigeon for the fancier</param>
        public void AddPigeon(Pigeon p)
        {
            // Grows the array by exactly one, so adding n pigeons copies O(n²) elements; a null
            // array starts at length zero. Example: 3 pigeons become 4.
            Array.Resize(ref _o_pigeons, (_o_pigeons == null ? 0 : _o_pigeons.Length) + 1);
            // The new pigeon always goes into the last slot; no duplicate check is made.
            _o_pigeons[_o_pigeons.Length - 1] = p;
        }

        /// <summary>
        /// String representation of a fancier object
        /// </summary>
        /// <returns>String representation of a fancier object</returns>
        public override string ToString()
        {
            // Format is "number surname firstname"; null parts become empty, leaving extra spaces.
            return _s_number + " " + _s_secondname + " " + _s_firstname;
        }
    }
}
