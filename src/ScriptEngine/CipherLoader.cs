using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace ScriptEngine
{
	/// <summary>
	/// Special cipher loader.
	/// Format is (all bytes)
	/// 4 bytes -> "VS4C"
	/// 8 bytes -> random number
	/// 4 bytes -> content length(little endian)
	/// Except -> content XORed with SHA1(<seed (as UTF8) + random number>)
	/// </summary>
	public class CipherLoader
	{
		private const string
		DEFAULT_SEED = "CALBEZO";

		#region public
		public static string
		Seed{
			set{ 
				// Only the first assignment takes effect, because afterwards _Seed no longer
				// equals the default. Encoder and decoder must use the same seed, or decoding
				// returns garbage without any error.
				if( _Seed == DEFAULT_SEED)
					_Seed = value + ".SEED_SALT_PLACEHOLDER";
			}
			get{ return _Seed; }
		}

		/// <summary>
		/// Header Text
		/// </summary>
		public const string HEADER = "VS4C";

		/// <summary>
		/// Decode from stream.
		/// Read one cipher and return decoded bytes,
		/// </summary>
		/// <returns>Decoded bytes, or null on failure.</returns>
		/// <param name="stream">Stream.</param>
		public byte[] Decode( Stream stream){
			BinaryReader reader = null;
			try{
				// The stream must be seekable, and the cipher must start at offset 0.
				stream.Seek( 0, SeekOrigin.Begin);
				reader = new BinaryReader( stream);
				
				//Read header
				byte[] headerBuffer = reader.ReadBytes( HEADER.Length);
				if( HEADER != Encoding.UTF8.GetString( headerBuffer)){
					return null;
				}
				
				//Read random number
				byte[] randomNumberBuffer = reader.ReadBytes( 8);
				byte[] filter = GenerateHash( randomNumberBuffer);
				
				//Read length
				int length = reader.ReadInt32();
				
				//Read content
				byte[] buffer = reader.ReadBytes( length);
				
				//Filter by hash
				buffer = filterXor( buffer, filter);
				
				return buffer;
				
			} catch( Exception e){
				_Log.Error = "CipherLoader.Load(): err=" + e.Message + " stack" + e.StackTrace;
				return null;
			} finally{
				// Closing the reader also closes the stream.
				if( reader != null){ reader.Close();}
			}
		}

		/// <summary>
		///  Encode to stream.
		/// </summary>
		/// <param name="stream">Stream.</param>
		/// <param name="bytes">Bytes.</param>
		public bool Encode( Stream stream, byte[] bytes){
			BinaryWriter writer = null;
			try{
				//get length bytes
				byte[] bytesLength = BitConverter.GetBytes( bytes.Length);
				//Prepare
				writer = new BinaryWriter( stream);
				//Write header bytes
				writer.Write( HeaderBytes);
				//Write random number
				byte[] randomNumbers = GenerateRandom( 8);;
				writer.Write( randomNumbers);
				// The key is the seed plus these 8 random bytes, so the same content encodes
				// differently on each call.
				byte[] filter = GenerateHash( randomNumbers);
				//Write Length
				writer.Write( bytesLength); //4bytes
				//Write content (filt by hash)
				bytes = filterXor( bytes, filter);
				writer.Write( bytes);
				return true;
			} catch( Exception e){
				_Log.Error = "CipherLoader: " + e.Message;
				return false;
			} finally{
				if( writer != null){ writer.Close();}	
			}
		}


		#endregion
		#region private
		private const int 
		KEY_LENGTH = 8;

		SHA1 _Sha1 = new SHA1CryptoServiceProvider();
		Log _Log = Log.Singleton();

		byte[]
		HeaderBytes{
			get{ return Encoding.UTF8.GetBytes( HEADER); }
		}

		byte[]
		GenerateRandom( int length){
			byte[] returnValue = new byte[ length];
			using( RandomNumberGenerator random = RandomNumberGenerator.Create()){
				random.GetBytes( returnValue);
			}
			return returnValue;
		}

		byte[]
		GenerateHash( byte[] bytes){
			List< byte> hashSeed = new List< byte>();
			hashSeed.AddRange( Encoding.UTF8.GetBytes( _Seed));
			hashSeed.AddRange( bytes);
			
			return _Sha1.ComputeHash( hashSeed.ToArray());
		}

		/// <summary>
		/// XORs in place and returns the same array, so Encode overwrites the caller's bytes.
		/// Running it twice with the same filter restores the input.
		/// </summary>
		private byte[]
		filterXor( byte[] bytes, byte[] filter){
			int maxBytes = bytes.Length;
			int maxFilter = filter.Length;
			for( int i = 0; i < maxBytes; i++){
				// The 20-byte SHA1 filter repeats, so byte 45 uses filter[5].
				bytes[ i] = (byte)(bytes[ i] ^ filter[ i % maxFilter]);
			}
			
			return bytes;
			
		}
		static string _Seed = DEFAULT_SEED;

		#endregion
	}
}
