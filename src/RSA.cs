/*
 * Turns a PEM-encoded, password-protected RSA private key into an RSACryptoServiceProvider.
 * FromPem reads the BEGIN line to get the type, and _loadPem splits the following lines into colon
 * headers and a Base64 body up to the matching END line. _fromPrivateKey uses the Proc-Type and
 * DEK-Info headers to decrypt the body with a 3DES key derived from the password and salt through
 * MD5. _decodeRsaPrivateKey then walks the DER bytes of the decrypted sequence and imports its
 * eight integers.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System;
using System.Globalization;
namespace EDEKDLL
{
    class RSA
    {
        /// <summary>
        /// Maps header names to values; filling it rejects a name that appears twice.
        /// </summary>
        private class _pemHeaders : Dictionary<string, string> { }

        /// <summary>
        /// Parses the algorithm name from a DEK-Info header into a base cipher and a block mode.
        /// </summary>
        private sealed class _alg
        {
            private BaseAlg _baseAlg;
            private Mode _mode;
            public enum BaseAlg
            {
                AES_128,
                AES_192,
                AES_256,
                BF,
                DES,
                DES_EDE,
                DES_EDE3,
                RC2,
                RC2_40,
                RC2_64
            }

            public enum Mode
            {
                CBC,
                CFB,
                ECB,
                OFB
            }

            /// <summary>
            /// Enum members use underscores where header names use dashes, so 'DES-EDE3' becomes
            /// DES_EDE3 before Enum.Parse. An unknown name throws ArgumentException.
            /// </summary>
            Func<Type, string, Enum> _parseVal = (t, s) =>
            {
                s = s.Replace('-', '_');
                return (Enum)Enum.Parse(t, s);
            };

            /// <summary>
            /// Names without a mode suffix default to ECB. 'DES-EDE' and 'DES-EDE3' are matched
            /// whole because splitting them at the last dash would read EDE or EDE3 as the mode.
            /// Example: 'DES-EDE3-CBC' reaches the default branch, splits at the last dash into
            /// 'DES-EDE3' and 'CBC', and gives DES_EDE3 with CBC. A name with no dash, or a part
            /// that is no enum member, ends in the ArgumentException at the bottom; parse failures
            /// are logged first.
            /// </summary>
            public _alg(string alg)
            {
                try
                {
                    _mode = Mode.ECB;

                    switch (alg.Trim())
                    {
                        case "DES-EDE": _baseAlg = BaseAlg.DES_EDE; return;
                        case "DES-EDE3": _baseAlg = BaseAlg.DES_EDE3; return;
                        default:
                            var pos = alg.LastIndexOf('-');

                            if (pos >= 0)
                            {
                                _baseAlg = (BaseAlg)_parseVal(typeof(BaseAlg), alg.Before(pos));
                                _mode = (Mode)_parseVal(typeof(Mode), alg.After(pos));
                                return;
                            }
                            break;
                    }
                }
                catch (ArgumentException ex)
                {
                    Log.Exception(ex);
                }

                throw new ArgumentException("Unknown DEK algorithm '{0}'".Substitute(alg), "alg");
            }

            public BaseAlg AlgBase
            {
                get { return _baseAlg; }
            }

            public Mode AlgMode
            {
                get { return _mode; }
            }
        }

        /// <summary>
        /// Reads one DER INTEGER value whose leading zero bytes _getIntSize has already skipped.
        /// </summary>
        private static Func<BinaryReader, byte[]> _readInt = r =>
        {
            var size = _getIntSize(r);
            return r.ReadBytes(size);
        };

        /// <summary>
        /// Returns the content length of the DER INTEGER at the reader's position and leaves the
        /// reader on its first non-zero byte. A length byte of 0x81 means one length byte follows,
        /// 0x82 means two big-endian bytes, and anything else is the length itself. Example: 02 81
        /// 81 00 C3 gives count 0x81 = 129, the single 00 lowers it to 128, and the seek steps back
        /// so C3 is read first. If the tag is not 0x02, it returns 0 after consuming only the tag.
        /// </summary>
        private static Func<BinaryReader, int> _getIntSize = r =>
        {
            byte lowbyte = 0x00;
            byte highbyte = 0x00;
            int count = 0;
            byte bt = r.ReadByte();

            if (bt != 0x02)
                return 0;

            bt = r.ReadByte();
            if (bt == 0x81)
                count = r.ReadByte();
            else if (bt == 0x82)
            {
                highbyte = r.ReadByte();
                lowbyte = r.ReadByte();
                // Bytes are placed low first so that BitConverter, reading little-endian, turns
                // the big-endian length into the right int.
                byte[] modint = { lowbyte, highbyte, 0x00, 0x00 };
                count = BitConverter.ToInt32(modint, 0);
            }
            else
                count = bt;

            // Each leading zero byte, which DER uses to keep a positive value's top bit clear, is
            // dropped from the count.
            while (r.ReadByte() == 0x00)
                count--;

            r.BaseStream.Seek(-1, SeekOrigin.Current);

            return count;
        };

        private const string _begin = "-----BEGIN ";
        private const string _end = "-----END ";
        private const string _private = "PRIVATE KEY";
        private const string _public = "PUBLIC KEY";
        private const string _rsaPublic = "RSA PUBLIC KEY";

        /// <summary>
        /// Imports the RSA private key in <c>Pem</c> format contained in <c>data</c>
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        public static RSACryptoServiceProvider FromPem(string data)
        {
            // Without a password, an encrypted key makes _fromPrivateKey throw and an unencrypted
            // one yields null.
            return FromPem(data, null);
        }
        /// <summary>
        /// Imports the RSA private key in <c>Pem</c> format contained in <c>data</c>
        /// </summary>
        /// <param name="data">The data to import.</param>
        /// <param name="passKey">Password for decrypting encrypted private key</param>
        /// <returns></returns>
        public static RSACryptoServiceProvider FromPem(string data, string passKey)
        {
            // Only the first line is checked for the BEGIN marker. The type is the text between
            // the marker and the next dash, e.g. 'RSA PRIVATE KEY' from '-----BEGIN RSA PRIVATE
            // KEY-----'.
            using (var reader = new StringReader(data))
            {
                var line = reader.ReadLine();
                if (line.NotNull() && line.StartsWith(_begin))
                {
                    line = line.Substring(_begin.Length);
                    var pos = line.IndexOf('-');
                    if (pos > 0)
                    {
                        var type = line.Before(pos);

                        return _loadPem(reader, type, passKey);
                    }
                }
                throw new ArgumentException(
                    "This is not valid PEM format",
                    "data",
                    new FormatException("PEM start identifier is invalid or not found.")
                );
            }
        }

        /// <summary>
        /// Lines containing a colon become headers, with an 'X-' prefix dropped from the name; all
        /// other lines are joined as Base64 text. Reading stops at the first line containing the
        /// END marker for the same type, or at the end of input.
        /// </summary>
        private static RSACryptoServiceProvider _loadPem(StringReader reader, string type, string passkey)
        {
            string end = _end + type;
            _pemHeaders headers = new _pemHeaders();
            string line = string.Empty;
            StringBuilder body = new StringBuilder();

            while (null != (line = reader.ReadLine()) && line.IndexOf(end) == -1)
            {
                if (line == null)
                {
                    throw new FormatException("PEM end identifier is invalid or not found.");
                }

                var pos = line.IndexOf(':');
                if (pos >= 0)
                {
                    string key = line.Substring(0, pos).Trim();
                    if (key.StartsWith("X-"))
                        key = key.Substring(2);
                    var val = line.After(pos).Trim();

                    if (!headers.ContainsKey(key))
                        headers.Add(key, val);
                    else
                        throw new FormatException("Duplicate header {0} in PEM data.".Substitute(key));
                }
                else
                    body.Append(line);
            }

            // Base64 text must be a multiple of four characters, so this catches most truncated
            // bodies before Convert.FromBase64String runs.
            if (body.Length % 4 != 0)
            {
                throw new FormatException("PEM data is invalid or truncated.");
            }

            return _createPem(type, headers, Convert.FromBase64String(body.ToString()), passkey);
        }

        private static RSACryptoServiceProvider _createPem(string type, _pemHeaders headers, byte[] body, string passkey)
        {
            // Only types ending in PRIVATE KEY are handled; public key types are refused.
            if (type.EndsWith(_private))
            {
                return _fromPrivateKey(type, headers, body, passkey);
            }

            throw new NotSupportedException("Import of {0} is not supported. Only RSA private key import is supported.".Substitute(type));
        }

        private static RSACryptoServiceProvider _fromPrivateKey(string type, _pemHeaders headers, byte[] body, string passkey)
        {
            type = type.Before(type.Length - _private.Length).Trim();
            var encInfo = headers.TryGet("Proc-Type");

            // Only an encrypted key is decoded; without Proc-Type 4,ENCRYPTED the method returns
            // null.
            if (encInfo == "4,ENCRYPTED")
            {
                if (passkey.IsEmpty())
                {
                    throw new ArgumentException("Passkey is mandatory for encrypted PEM object");
                }

                var info = headers.TryGet("DEK-Info");
                // DEK-Info has the form 'algorithm,hex', and the hex part serves as both the
                // key-derivation salt and the cipher IV. Example: 16 hex digits, two per byte,
                // give an 8-byte salt.
                var parts = info.Split(new char[] { ',' });

                if (parts.Length > 1)
                {
                    _alg alg = new _alg(parts[0]);
                    var len = parts[1].Length;
                    byte[] salt = new byte[len / 2];

                    for (int i = 0; i < len / 2; i++)
                    {
                        string digit = parts[1].Substring(2 * i, 2);
                        salt[i] = byte.Parse(digit, NumberStyles.AllowHexSpecifier);
                    }

                    body = _decodePem(body, passkey, alg, salt);
                    if (body != null)
                    {
                        // A decrypted body that is not the expected key structure makes
                        // _decodeRsaPrivateKey return null, which is passed back as is.
                        return _decodeRsaPrivateKey(body);
                    }
                }
                else
                    throw new FormatException("DEK information is invalid or truncated.");
            }
            return null;
        }

        private static RSACryptoServiceProvider _decodeRsaPrivateKey(byte[] body)
        {
            // ---------  Set up stream to decode the asn.1 encoded RSA private key  ------

            using (var mem = new MemoryStream(body))
            using (var binr = new BinaryReader(mem))
            {
                try
                {
                    // ReadUInt16 is little-endian, so bytes 30 81 read as 0x8130, a SEQUENCE with
                    // one length byte, and 30 82 as one with two. The length itself is read and
                    // skipped.
                    ushort twobytes = binr.ReadUInt16();
                    if (twobytes == 0x8130)
                        binr.ReadByte();
                    else if (twobytes == 0x8230)
                        binr.ReadInt16();
                    else
                    {
                        return null;
                    }

                    // Bytes 02 01 00 are the INTEGER version field with value 0; any other start
                    // ends the parse with null.
                    twobytes = binr.ReadUInt16();
                    if (twobytes != 0x0102)
                    {
                        return null;
                    }

                    byte bt = binr.ReadByte();
                    if (bt != 0x00)
                    {
                        return null;
                    }

                    // all private key components are Integers (BigEndian) of varying specified and actual lengths... 

                    byte[] MODULUS = _readInt(binr);
                    // Values must come in this order, because each read relies on the previous one
                    // leaving the reader on the next INTEGER tag.
                    byte[] E = _readInt(binr);
                    byte[] D = _readInt(binr);
                    byte[] P = _readInt(binr);
                    byte[] Q = _readInt(binr);
                    byte[] DP = _readInt(binr);
                    byte[] DQ = _readInt(binr);
                    byte[] IQ = _readInt(binr);

                    // create RSA keypair
                    var rsaCryptoServiceProvider = new RSACryptoServiceProvider();
                    var rsaParameters = new RSAParameters
                    {
                        Modulus = MODULUS,
                        Exponent = E,
                        D = D,
                        P = P,
                        Q = Q,
                        DP = DP,
                        DQ = DQ,
                        InverseQ = IQ
                    };
                    // Any exception while reading or importing is logged, and the method then
                    // returns null.
                    rsaCryptoServiceProvider.ImportParameters(rsaParameters);
                    return rsaCryptoServiceProvider;
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
                finally
                {
                    binr.Close();
                }
            }

            return null;
        }

        private static byte[] _decodePem(byte[] body, string passkey, _alg alg, byte[] salt)
        {
            // Only the DES-EDE3-CBC combination is accepted; every other algorithm the parser
            // knows is refused here.
            if (alg.AlgBase != _alg.BaseAlg.DES_EDE3 || alg.AlgMode != _alg.Mode.CBC)
            {
                throw new NotSupportedException("Only 3DES-CBC keys are supported.");
            }

            byte[] key = _get3DesKey(salt, passkey);

            if (key == null)
            {
                throw new ApplicationException("Unable to calculate 3DES key for decryption.");
            }

            // The salt doubles as the IV, since DEK-Info supplies only one value.
            byte[] decryptedPKey = _decryptRsaKey(body, key, salt);

            if (decryptedPKey == null)
            {
                throw new ApplicationException("Unable to decrypt RSA private key.");
            }

            return decryptedPKey;
        }

        private static byte[] _decryptRsaKey(byte[] body, byte[] desKey, byte[] iv)
        {
            byte[] data = null;
            using (MemoryStream memStream = new MemoryStream())
            {
                // TripleDES defaults to CBC with PKCS7 padding, which matches the mode checked in
                // _decodePem.
                var tdes = TripleDES.Create();
                tdes.Key = desKey;
                tdes.IV = iv;

                try
                {
                    using (CryptoStream cryptoStream = new CryptoStream(
                        memStream,
                        tdes.CreateDecryptor(), //Create the decryptor using the desKey and iv values
                        CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(body, 0, body.Length);
                        // Closing the CryptoStream flushes the final padded block into memStream,
                        // so ToArray must come after it.
                        cryptoStream.Close();
                    }
                    data = memStream.ToArray();
                }
                catch (CryptographicException ex)
                {
                    // Cryptographic errors, such as bad padding after a wrong password, are passed
                    // on. Other errors are logged and leave data null, which makes _decodePem
                    // throw.
                    throw ex;
                }
                catch (Exception ex)
                {
                    Log.Exception(ex, "Failed to write crypto stream.");
                }
            }
            return data;
        }

        /// <summary>
        /// Derives the 24-byte 3DES key. The first block is MD5(password bytes + salt), the second
        /// is MD5(first block + password bytes + salt), and the key is the first 24 of those 32
        /// bytes. With keyParts at 1, each block is hashed once. The password is encoded as ASCII,
        /// so non-ASCII characters do not survive.
        /// </summary>
        private static byte[] _get3DesKey(byte[] salt, string passkey)
        {
            int hashLength = 16;
            int iterations = 2;
            int keyParts = 1;

            byte[] resData = new byte[hashLength * iterations];
            byte[] passkeyBytes = Encoding.ASCII.GetBytes(passkey);
            byte[] data = new byte[salt.Length + passkeyBytes.Length];

            Array.Copy(passkeyBytes, data, passkeyBytes.Length);
            Array.Copy(salt, 0, data, passkeyBytes.Length, salt.Length);

            MD5CryptoServiceProvider md5CryptoService = new MD5CryptoServiceProvider();

            byte[] md5HashInput = null;
            // Sized for the previous 16-byte hash followed by the password and salt.
            byte[] inputData = new byte[hashLength + data.Length];

            for (int i = 0; i < iterations; i++)
            {
                if (i == 0)
                {
                    md5HashInput = data;
                }
                else
                {
                    Array.Copy(md5HashInput, inputData, md5HashInput.Length);
                    Array.Copy(data, 0, inputData, md5HashInput.Length, data.Length);
                    md5HashInput = inputData;
                }

                for (int j = 0; j < keyParts; j++)
                {
                    md5HashInput = md5CryptoService.ComputeHash(md5HashInput);
                }

                Array.Copy(md5HashInput, 0, resData, i * hashLength, md5HashInput.Length);
            }

            byte[] tdesKey = new byte[24];
            Array.Copy(resData, tdesKey, tdesKey.Length);
            return tdesKey;
        }
    }
}
