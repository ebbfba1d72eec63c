/*
 * Stores game values in Unity PlayerPrefs through one shared instance, and every write is flushed
 * to disk straight away. The plain getters and setters map directly onto PlayerPrefs, with bools
 * kept as ints and JSON kept as text. The encrypted variants turn every type into text and route
 * it through setEncryptedString and getEncryptedString. Writing puts a 17-character timestamp in
 * front of the value, encrypts the result, and prepends a 32-character MD5 hex digest of the
 * ciphertext. Reading reverses those steps and returns the default when the key is missing or the
 * digest does not match.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

namespace Util {
    
    //-----------------------------------------------------------------------------
    // This is a wrapper class that uses playerPrefs for all persistence within
    // our game. On top of storing data, this also manages timestamping and hashing
    // functionalities
    //-----------------------------------------------------------------------------
    public class PersistenceMgr {
        /// <summary>
        /// Single shared instance; the private constructor below keeps it the only one.
        /// </summary>
        public static readonly PersistenceMgr Instance = new PersistenceMgr();

        private static readonly String TIMESTAMP_FORMAT = "yyyyMMddHHmmssfff";
        /// <summary>
        /// This is 17, the width of the formatted timestamp, because each format character yields
        /// one digit; it is used to cut the timestamp off after decryption.
        /// </summary>
        private static readonly int TIMESTAMP_LENGTH = TIMESTAMP_FORMAT.Length;
        /// <summary>
        /// MD5 yields 16 bytes, which become 32 hex characters once BitConverter's dashes are
        /// removed.
        /// </summary>
        private static readonly int HASH_LENGTH = 32;

        private PersistenceMgr() { }


        /// <summary>
        /// Returns true if the key has a value associated, false otherwise
        /// </summary>
        /// <param name="varName"></param>
        /// <returns></returns>
        public bool hasValue( String varName ) {
            return PlayerPrefs.HasKey( varName );
        }

        public void deleteValue( String varName ) {
            PlayerPrefs.DeleteKey( varName );
            // Saves immediately, as every setter here does, so the change is written to disk right
            // away.
            save();
        }


        //-----------------------------------------------------------------------------
        // Raw variable get / set functions
        // For common types that game code should need
        //-----------------------------------------------------------------------------
        public bool getBool( String varName, bool defaultVal ) {
            if( PlayerPrefs.HasKey( varName ) ) {
                // Only a stored 1 reads as true; any other int reads as false.
                return 1 == PlayerPrefs.GetInt( varName );
            }
            return defaultVal;
        }

        public void setBool( String varName, bool val ) {
            PlayerPrefs.SetInt( varName, val ? 1 : 0 );
            save();
        }



        public int getInt( String varName, int defaultVal ) {
            return PlayerPrefs.GetInt( varName, defaultVal );
        }

        public void setInt( String varName, int val ) {
            PlayerPrefs.SetInt( varName, val );
            save();
        }



        public float getFloat( String varName, float defaultVal ) {
            return PlayerPrefs.GetFloat( varName, defaultVal );
        }

        public void setFloat( String varName, float val ) {
            PlayerPrefs.SetFloat( varName, val );
            save();
        }



        public String getString( String varName, String defaultVal ) {
            return PlayerPrefs.GetString( varName, defaultVal );
        }

        public void setString( String varName, String val ) {
            PlayerPrefs.SetString( varName, val );
            save();
        }





        public JsonNode getJson( String varName ) {
            // A missing key falls back to the text {} and is parsed like any stored JSON.
            string jsonString = PlayerPrefs.GetString( varName, "{}" );
            JsonNode jsonNode = Json.Parse( jsonString );
            return jsonNode;
        }

        public void setJson( String varName, JsonNode val ) {
            string jsonString = val.ToMultiLineString();
            setString( varName, jsonString );
        }





        //-----------------------------------------------------------------------------
        // Encrypted get / set functions
        // Encrypts the value stored in the string
        // Also places a timestamp and checksum that the user cannot change programatically
        //-----------------------------------------------------------------------------
        public bool getEncryptedBool( String varName, bool defaultVal ) {
            // The default goes through the same text round trip, so bool.Parse gets "True" or
            // "False" either from storage or from defaultVal.ToString().
            string result = getEncryptedString( varName, defaultVal.ToString()  );
            return bool.Parse( result );
        }

        public void setEncryptedBool( String varName, bool val ) {
            setEncryptedString( varName, val.ToString() );
        }



        public int getEncryptedInt( String varName, int defaultVal ) {
            string result = getEncryptedString( varName, defaultVal.ToString() );
            return int.Parse( result );
        }

        public void setEncryptedInt( String varName, int val ) {
            setEncryptedString( varName, val.ToString() );
        }



        public float getEncryptedFloat( String varName, float defaultVal ) {
            string result = getEncryptedString( varName, defaultVal.ToString() );
            // ToString and float.Parse both use the current culture, so a value written and read
            // under the same culture round-trips.
            return float.Parse( result );
        }

        public void setEncryptedFloat( String varName, float val ) {
            setEncryptedString( varName, val.ToString() );
        }




        public String getEncryptedString( String varName, String defaultVal ) {
            if( PlayerPrefs.HasKey( varName ) ) {
                string ecryptedString = PlayerPrefs.GetString( varName );

                // The stored layout is the hash (32 chars) followed by the ciphertext; the digest
                // is recomputed over the ciphertext part and compared with the prefix.
                string hash = ecryptedString.Substring( 0, HASH_LENGTH );
                string encryptedVal = ecryptedString.Substring( HASH_LENGTH );

                string checkHash = getHash( encryptedVal );
                if( hash == checkHash ) {
                    string withTime = EncryptionUtil.Decrypt( encryptedVal );
                    // Drops the 17-character timestamp; its value is not checked on read.
                    string storedVal = withTime.Substring( TIMESTAMP_LENGTH );
                    return storedVal;
                }
            }

            // Reached when the key is absent or the stored digest does not match, for example
            // after the stored text was edited by hand.
            return defaultVal;
            
        }

        /// <summary>
        /// Encrypts and sets the value, with an attached timestamp and hash for integrity check
        /// </summary>
        public void setEncryptedString( String varName, String val ) {
            string ticks = getTimeStamp();
            // The timestamp goes first so that the fixed-length prefix can be cut off on read; the
            // hash then covers the encrypted text, not the plain value.
            string encrypted = EncryptionUtil.Encrypt( ticks + val );
            string hash = getHash( encrypted );
            PlayerPrefs.SetString( varName, hash + encrypted );
            save();
        }



        public JsonNode getEncryptedJson( String varName ) {
            string jsonString = getEncryptedString( varName, "{}" );
            return Json.Parse( jsonString );
        }

        public void setEncryptedJson( String varName, JsonNode val ) {
            setEncryptedString( varName, val.ToMultiLineString() );
        }


        //-----------------------------------------------------------------------------
        // Private functions
        //-----------------------------------------------------------------------------
        private string getTimeStamp() {
            // Local time; the reader only relies on its fixed length.
            return DateTime.Now.ToString( TIMESTAMP_FORMAT );
        }

        private string getHash( string val ) {
            string hashString;
            using( MD5 md5Hash = MD5.Create() ) {
                // Produces uppercase hex each time, so the digest the reader recomputes compares
                // exactly with the stored prefix.
                hashString = BitConverter.ToString( md5Hash.ComputeHash( Encoding.UTF8.GetBytes( val ) ) ).Replace( "-", string.Empty );
            }
            return hashString;
        }

        private void save() {
            PlayerPrefs.Save();
        }
    }
}
