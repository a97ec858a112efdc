// Stand-in for android.location.Geocoder and Address: a place name typed by the user turns into
// coordinates. The phone has no map service to ask, so it looks the place up in a small gazetteer
// of its own (gazetteer.tsv, embedded: the towns near the shop stand-in's stores and a few more,
// with their real coordinates). A name is "place[, ..., country]": the place must be a town of the
// gazetteer (case and accents ignored); a country named last must be the town's.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Android.Content;

namespace Android.Locations
{
    public sealed class Geocoder : Java.Lang.Object
    {
        sealed class Place
        {
            public string[] Names;
            public string Country;
            public double Latitude;
            public double Longitude;
        }

        static readonly Lazy<List<Place>> places = new Lazy<List<Place>>(Load);

        public Geocoder(Context context)
        {
        }

        public IList<Address> GetFromLocationName(string locationName, int maxResults)
        {
            if (locationName == null)
            {
                throw new Java.Lang.IllegalArgumentException("locationName == null");
            }
            var parts = locationName.Split(',').Select(Fold).Where(p => p.Length > 0).ToList();
            var found = new List<Address>();
            if (parts.Count == 0)
            {
                return found;
            }
            string country = parts.Count > 1 && places.Value.Any(p => p.Country == parts[parts.Count - 1]) ? parts[parts.Count - 1] : null;
            foreach (var place in places.Value)
            {
                if (found.Count < maxResults && place.Names.Contains(parts[0]) && (country == null || place.Country == country))
                {
                    found.Add(new Address(place.Latitude, place.Longitude));
                }
            }
            return found;
        }

        public System.Threading.Tasks.Task<IList<Address>> GetFromLocationNameAsync(string locationName, int maxResults)
        {
            return System.Threading.Tasks.Task.Run(() => GetFromLocationName(locationName, maxResults));
        }

        // Lower case, no accents, single spaces.
        static string Fold(string text)
        {
            var plain = new StringBuilder();
            foreach (char c in text.Trim().Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                {
                    plain.Append(char.ToLowerInvariant(c));
                }
            }
            return string.Join(" ", plain.ToString().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        }

        // Lines of "names|...<TAB>country<TAB>latitude<TAB>longitude"; # starts a comment.
        static List<Place> Load()
        {
            var list = new List<Place>();
            using (var reader = new StreamReader(typeof(Geocoder).Assembly.GetManifestResourceStream("AndroidStandIn.gazetteer.tsv")))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length == 0 || line[0] == '#')
                    {
                        continue;
                    }
                    string[] cells = line.Split('\t');
                    list.Add(new Place
                    {
                        Names = cells[0].Split('|').Select(Fold).ToArray(),
                        Country = Fold(cells[1]),
                        Latitude = double.Parse(cells[2], CultureInfo.InvariantCulture),
                        Longitude = double.Parse(cells[3], CultureInfo.InvariantCulture)
                    });
                }
            }
            return list;
        }
    }

    public class Address : Java.Lang.Object
    {
        internal Address(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }
}
