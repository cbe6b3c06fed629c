/*
 * Holds a Facebook user's id, name, picture and location; City and Country start empty and Locale
 * null. CountryCode derives the lowercase country from Locale, so "en_US" gives "us", and a null
 * Locale gives null.
 */
using UnityEngine;

namespace Soldevia
{
    public class FacebookProfile
    {
        public string Id;
        public string Name;
        public Sprite ProfilePicture;
        public string City;
        public string Country;
        public string Locale;

        public FacebookProfile(string id, string name)
        {
            Id = id;
            Name = name;
            ProfilePicture = null;
            City = string.Empty;
            Country = string.Empty;
        }

        public string CountryCode
        {
            get
            {
                return Social.CountryCodeFromLocale(Locale);
            }
        }
    }
}
