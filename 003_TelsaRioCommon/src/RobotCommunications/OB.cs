/*
 * Builds and parses the binary messages exchanged with the robot, and moves them over a stream.
 * Each message is a BratazoBinary: a Header, where major picks the payload format, minor the
 * message kind, and user1/user2 carry small values, plus an optional payload. The builder methods
 * set major and fill the payload, and the same-named overloads that take a BratazoBinary read it
 * back out. The nested Network class frames messages on the wire: it reads a fixed 24-byte header,
 * checks magic and size, reads the payload, and passes the result through GetValidatedOB, which
 * checks map payloads before any parser walks them. Async reads are serialized per stream by
 * semaphores held in weak tables, while the synchronous send uses one lock shared by every stream.
 */
using System;
using Newtonsoft.Json;
using Bratazo.Common.Api;
using BratazoCloud.Common.Models.Robot;
using TelsaRio.Common.Common;
using TelsaRio.Common.Common.Model;
using TelsaRio.Common.Functionallity;
using TelsaRio.Common.Services;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Exception = System.Exception;

namespace TelsaRio.Common.RobotCommunications
{
	public static class OB {

		public const int ServerUdpListenPort = 3000;
		public const int ServerTcpListenPort = 3002;
		public const int SendCallbackTimeout = 10000;        // 10 seconds wait after send call back incase android is slow
		public const int PingInterval = 2000;

		/// <summary>
		/// The three protocol versions are int constants, so they convert to uint without a cast
		/// when collected into ProtocolVersions below.
		/// </summary>
		public const int ProtocolVersion_2019041001 = 2019041001;
		public const int ProtocolVersion_2016100701 = 2016100701;
		public const int ProtocolVersion_2016062801 = 2016062801;

		/// <summary>
		/// Static and not readonly, so any caller can replace or change this array at run time.
		/// </summary>
		public static uint[] ProtocolVersions = new uint[] {
			ProtocolVersion_2019041001,
			ProtocolVersion_2016100701,
			ProtocolVersion_2016062801,
		};

		public static class Network {

			/// <summary>
			/// Count of bytes read before the payload on every message; BratazoBinary.GetHeader
			/// parses exactly this many bytes.
			/// </summary>
			private const int BratazoBinaryHeaderSize = 24;

			/// <summary>
			/// Runs validatation on a MapMessage.
			/// </summary>
			/// <param name="ob"></param>
			/// <returns>
			///     null if invalid
			///     ob if valid
			/// </returns>
			public static BratazoBinary GetValidatedOB(BratazoBinary ob) {
				// Each check logs and returns null on failure, so callers test only for null and
				// never see which rule failed.
				if(ob == null) {
					ConsoleEx.WriteLine("GetValidatedOB ob==null"); return null;
				}
				if(ob.header==null) {
					ConsoleEx.WriteLine("GetValidatedOB header==null"); return null;
				}
				if(ob.header.magic != Header.MAGIC) {
					ConsoleEx.WriteLine("GetValidatedOB ob.header.magic != Header.MAGIC"); return null;
				}
				// Map payloads are bounds-checked here, before any decoder runs, because
				// StringBlobMapMessage and StringStringMapMessage read lengths from the payload
				// without checking them against the array size.
				if(ob.header.major == Major.StringBlobMapMessage && !OB.ValidateStringBlobMapMessage(ob)) {
					ConsoleEx.WriteLine("if(header.major == Major.StringBlobMapMessage && !OB.ValidateStringBlobMapMessage(ob)) {"); return null;
				}
				if(ob.header.major == Major.StringStringMapMessage && !OB.ValidateStringStringMapMessage(ob)) {
					ConsoleEx.WriteLine("if(header.major == Major.StringStringMapMessage && !OB.ValidateStringStringMapMessage(ob)) {"); return null;
				}
				// Must have signature if minor is cooke sign response
				if(ob.header.minor == OBMinor.COOKIE_SIGN_RESPONSE) {
					if(ob.header.major != Major.StringBlobMapMessage) { return null; }
					var map = StringBlobMapMessage(ob);
					if(!map.ContainsKey( "Signature" )) { return null; }
					if(map["Signature"].Length == 0) { return null; }
				}

				return ob;
			}

			[Obsolete("Use async method")]
			public static BratazoBinary ReadOB(Stream stream, uint protocolVersion) {
				try {
					// The header comes first because its payloadLength says how many more bytes
					// belong to this message.
					var headerBytes = ReadPacket(stream, BratazoBinaryHeaderSize);
					var header = BratazoBinary.GetHeader(headerBytes, protocolVersion);
					if(header.magic != Header.MAGIC) { ConsoleEx.WriteLine("if(header.magic != Header.MAGIC) {"); return null; }
					// Caps the payload at 100000 bytes, so a corrupt or hostile length cannot make
					// the reader allocate or wait for an arbitrarily large buffer. The cap also
					// keeps the int cast on the next line in range.
					if(header.payloadLength > 100000) { ConsoleEx.WriteLine("if(header.payloadLength > 100000) {"); return null; }
					var payload = ReadPacket(stream, (int)header.payloadLength);
					var fullPacket = new byte[headerBytes.Length + payload.Length];
					Array.Copy(headerBytes, fullPacket, headerBytes.Length);
					Array.Copy(payload, 0, fullPacket, headerBytes.Length, payload.Length);
					return GetValidatedOB(new BratazoBinary(header, payload));
				} catch(Exception ex) {
					ConsoleEx.WriteLine("ReadOB exception");
					ConsoleEx.WriteLine(ex);
					return null;
				}
			}

			/// <summary>
			/// One lock object for all streams, so synchronous sends on different streams also wait
			/// for each other.
			/// </summary>
			private static object streamWriteLock = new object();

			[Obsolete("Use async instead")]
			public static bool SendOB(Stream stream, BratazoBinary ob, uint protocolVersion) {
				try {
					ConsoleEx.WriteLine(string.Format("Send OB {0}", ob.header.minor));
					// The message is serialized for the given protocolVersion before the lock is
					// taken, so only the write itself runs under the lock.
					var data = ob.GetBytesToSend(protocolVersion);
					// Keeps a whole message in one uninterrupted write, so bytes from two
					// concurrent senders cannot interleave on the stream.
					lock(streamWriteLock) {                             // bugfix for task finished multiple times exception in android 1.3.2
						stream.Write(data, 0, data.Length);
					}
					return true;
				} catch(Exception ex) {
					ConsoleEx.WriteLine("Sending OB failed for reason: ");
					ConsoleEx.WriteLine(ex);
					ConsoleEx.WriteLine("This is not good");
					return false;
				}
			}

			[Obsolete("Use async method instead")]
			private static byte[] ReadPacket(Stream stream, int packetSize) {
				// A zero-length request returns an empty array without touching the stream, which
				// is how an empty payload is read.
				if(packetSize == 0) { return new byte[0]; }
				try {
					var offset = 0;
					var remaining = packetSize;
					var data = new byte[packetSize];
					// Stream.Read may return fewer bytes than asked for, so the loop advances
					// offset and shrinks remaining until the whole packet is filled. Example: for
					// 24 bytes, reads of 10 and then 14 finish with offset 24 and remaining 0.
					while(remaining > 0) {                              // Ensures we read all data
						var read = stream.Read(data, offset, remaining);
						// Zero bytes from Read means the other end closed the stream, so the
						// partial packet is dropped and null is returned.
						if(read == 0) {
							ConsoleEx.WriteLine("ReadPacket Client Disconnected");
							return null;
						}
						remaining -= read;
						offset += read;
					}
					return data;
				} catch(Exception ex) {
					ConsoleEx.WriteLine(ex);
					return null;
				}
			}


			/// <summary>
			/// Wrapper that encapsulates reading 0 bytes when disconnecting. Which we have chosen to interpret at zero byte message.
			/// <br></br>
			/// <br></br>
			/// Previously this code was found in ReadPacketAsync
			/// <br></br>
			/// This is for solving: https://github.com/dotnet/corefx/issues/34990
			/// </summary>
			/// <param name="stream"></param>
			/// <param name="data"></param>
			/// <param name="offset"></param>
			/// <param name="remaining"></param>
			/// <returns></returns>
			public static async Task<int> SafeReadAsync(Stream stream, byte[] data, int offset, int remaining) {
				// Both the disposed-stream case and every other exception become 0, which the read
				// loops treat as a disconnect. Because the task never faults on an Exception, it
				// is also safe to leave it unobserved when the stop signal wins the race in
				// ReadPacketAsync.
				try {
					return await stream.ReadAsync(data, offset, remaining);
				} catch(ObjectDisposedException) {
					ConsoleEx.WriteLine("safe read stream disposed");
					return 0;
				} catch(Exception ex) {
					ConsoleEx.WriteLine(ex);
					return 0;
				}
			}


			/// <summary>
			/// Semaphores keyed by stream instance. A ConditionalWeakTable entry lives only as long
			/// as its stream is reachable, so no cleanup is needed when a connection goes away.
			/// SemaphoreSlim is used because a C# lock cannot be held across an await.
			/// </summary>
			private static readonly ConditionalWeakTable<Stream, SemaphoreSlim> readPacketLocks = new ConditionalWeakTable<Stream, SemaphoreSlim>();
			/// <summary>
			/// Fills exactly packetSize bytes from the stream, or returns null if the stream
			/// closes, cannot be read, or throws, or if stop completes first.
			/// </summary>
			private static async Task<byte[]> ReadPacketAsync(Stream stream, int packetSize, TaskCompletionSource<object> stop) {
				// Only one packet read at a time on each stream; the semaphore is released in
				// finally so an exception or early return cannot leave it held.
				var readPacketLock = readPacketLocks.GetValue(stream, s => new SemaphoreSlim(1));
				// Acquired before the try, so the finally releases it only when the wait actually
				// succeeded.
				await readPacketLock.WaitAsync();

				try {
					// Handled inside the try so the semaphore is still released on this early
					// return.
					if(packetSize == 0) {
						return new byte[0];
					}
					var offset = 0;
					var remaining = packetSize;
					var data = new byte[packetSize];

					while(remaining > 0) {                              // Ensures we read all data
						// CanRead is checked on every pass, so a stream that becomes unreadable
						// partway through a packet ends the read with null.
						if(stream.CanRead) {

							Task<int> readTask = SafeReadAsync(stream, data, offset, remaining);

							// Races the pending read against the stop signal, so a caller can end
							// a read that would otherwise block until data arrives.
							Task firstToComplete = await Task.WhenAny( new Task[] {readTask, stop.Task} );

							// When stop wins, the read task is left running, its result is not
							// used, and the method returns null.
							if(firstToComplete == stop.Task) {
								return null;
							}

							// readTask has already completed here, so this await only fetches its
							// byte count.
							int read = await readTask;


							// 0 is an ordinary end of stream or an exception swallowed by
							// SafeReadAsync; both end the packet with null.
							if(read == 0) {
								ConsoleEx.WriteLine("ReadPacket Client Disconnected");
								return null;
							}

							remaining -= read;
							offset += read;
						} else {
							return null;
						}
					}

					return data;
				} catch(Exception ex) {
					ConsoleEx.WriteLine(ex.ToString());
					return null;
				} finally {
					readPacketLock.Release();
				}
			}

			/// <summary>
			/// A second per-stream lock that covers a whole message. The packet lock alone would
			/// let two readers each take a header and then each other's payloads.
			/// </summary>
			private static readonly ConditionalWeakTable<Stream, SemaphoreSlim> readOBLocks = new ConditionalWeakTable<Stream, SemaphoreSlim>();
			/// <summary>
			/// Reads one framed message: a 24-byte header parsed for protocolVersion, then
			/// payloadLength payload bytes, then GetValidatedOB. Any null, rejected header or
			/// exception along the way gives null, so callers treat null as "no usable message".
			/// Each message is read under readOBLock, and each of its two packet reads also takes
			/// readPacketLock, always in that order.
			/// </summary>
			public static async Task<BratazoBinary> ReadOBAsync(Stream stream, TaskCompletionSource<object> stop, uint protocolVersion) {

				//Simple hack to ensure that multiple threads can't read the same stream at the same time
				var readOBLock = readOBLocks.GetValue(stream, s => new SemaphoreSlim(1));
				await readOBLock.WaitAsync();
				try {
					var headerBytes = await ReadPacketAsync(stream, BratazoBinaryHeaderSize, stop);
					if(headerBytes == null) { return null; }

					// Read the OH
					var header = BratazoBinary.GetHeader(headerBytes, protocolVersion);
					if(header.magic != Header.MAGIC) { ConsoleEx.WriteLine("if(header.magic != Header.MAGIC) {"); return null; }
					// Same 100000-byte cap as the synchronous reader. It also keeps the int cast
					// below from going negative.
					if(header.payloadLength > 100000) { ConsoleEx.WriteLine("if(header.payloadLength > 100000) {"); return null; }

					// Read the payload
					var payload = await ReadPacketAsync(stream, (int)header.payloadLength, stop);
					if(payload == null) { return null; }

					// Validate
					return OB.Network.GetValidatedOB(new BratazoBinary(header,  payload));
				} catch(Exception ex) {
					ConsoleEx.WriteLine(ex);
					return null;
				} finally {
					readOBLock.Release();
				}
			}
		}

		/// <summary>
		/// Sets major on the header before wrapping it, so every header-only builder below only has
		/// to fill minor and the user fields.
		/// </summary>
		public static BratazoBinary HeaderOnlyMessage(Header header) {
			header.major = Major.HeaderOnlyMessage;
			return new BratazoBinary(header);
		}

		public static BratazoBinary TextMessage(Header header, string message) {
			header.major = Major.TextMessage;
			// Text is converted with BratazoBinary.StringToBytes and read back with BytesToString,
			// so both sides must use that pair for the same encoding.
			var pl = new Payload(BratazoBinary.StringToBytes(message));
			return new BratazoBinary(header) { payload = pl };
		}


		public static string TextMessage(BratazoBinary ob) {
			return BratazoBinary.BytesToString(ob.payload.payloadData);
		}


		/// <summary>
		/// Serializes with ISO 8601 dates in UTC and invariant culture, then sends the JSON as a
		/// text message. The reading overload below deserializes with Json.NET's default settings.
		/// </summary>
		public static BratazoBinary JsonMessage<T>(Header header, T sendObj) {


			var json = JsonConvert.SerializeObject(sendObj, new JsonSerializerSettings()
			{
				DateFormatHandling = DateFormatHandling.IsoDateFormat,
				DateParseHandling = DateParseHandling.None,
				DateTimeZoneHandling = DateTimeZoneHandling.Utc,
				Converters =
				{
					new Newtonsoft.Json.Converters.IsoDateTimeConverter { Culture = System.Globalization.CultureInfo.InvariantCulture }
				}
			});

			return TextMessage(header, json);
		}


		public static T JsonMessage<T>(BratazoBinary ob) {
			return JsonConvert.DeserializeObject<T>(OB.TextMessage(ob));
		}


		/// <summary>
		/// Lays out the payload as all keys first, then all values, 4 bytes each. Example: {1:10,
		/// 2:20} gives 16 bytes with keys at offsets 0 and 4 and values at 8 and 12. Pairing
		/// depends on the dictionary enumerating in the same order in both loops, which holds
		/// because it is not changed between them.
		/// </summary>
		public static BratazoBinary IntIntMapMessage(Header header, Dictionary<int, int> map) {
			header.major = Major.IntIntMapMessage;

			int size = 0;
			// Each entry adds 8 bytes: a 4-byte key and a 4-byte value.
			foreach(var kvp in map) {
				size += 8;
			}

			var payload = new byte[size];

			uint offset = 0;
			foreach(var kvp in map) {
				BratazoBinary.SetInt(payload, offset, kvp.Key);
				offset += 4;
			}

			foreach(var kvp in map) {
				BratazoBinary.SetInt(payload, offset, kvp.Value);
				offset += 4;
			}

			return new BratazoBinary(header) { payload = new Payload(payload) };
		}


		/// <summary>
		/// Reverses the keys-then-values layout. The entry count comes from header.payloadLength
		/// rather than the array length, and values start at its halfway point. Example:
		/// payloadLength 16 gives count (16/4)/2 = 2 and a value offset of 8. Duplicate keys make
		/// Dictionary.Add throw.
		/// </summary>
		public static Dictionary<int, int> IntIntMapMessage(BratazoBinary ob) {
			var map = new Dictionary<int, int>();
			byte[] payload = ob.payload.payloadData;
			uint size = ob.header.payloadLength;
			uint count = (size / 4) / 2;
			var keys = new int[count];
			var values = new int[count];
			// offset points at the first value. Key i is read at i*4 and its value at offset +
			// i*4.
			uint offset = size / 2;

			for(uint i = 0; i < count; i++) {
				var key = BratazoBinary.GetInt(payload, i * 4);
				var value = BratazoBinary.GetInt(payload, offset + i * 4);
				map.Add(key, value);
			}

			return map;
		}


		/// <summary>
		/// Writes each entry as a 4-byte key length, the key bytes, a 4-byte value length, then the
		/// value bytes. Example: a 3-byte key and a 5-byte value fill 16 bytes, with the key length
		/// at 0, the key at 4 to 6, the value length at 7 and the value at 11 to 15.
		/// </summary>
		public static BratazoBinary StringStringMapMessage(Header header, Dictionary<string, string> map) {
			header.major = Major.StringStringMapMessage;

			// The first pass only sizes the buffer. It converts each string exactly as the second
			// pass does, so the lengths agree.
			int size = 0;
			foreach(var kvp in map) {
				size += 8;
				size += BratazoBinary.StringToBytes(kvp.Key).Length;
				size += BratazoBinary.StringToBytes(kvp.Value).Length;
			}

			var payload = new byte[size];

			uint offset = 0;
			foreach(var kvp in map) {
				var keyBytes = BratazoBinary.StringToBytes(kvp.Key);
				var valueBytes = BratazoBinary.StringToBytes(kvp.Value);
				var keyLength = (uint)keyBytes.Length;
				var valueLength = (uint)valueBytes.Length;

				BratazoBinary.SetUInt(payload, offset, keyLength);                   // set key length
				offset += 4;
				BratazoBinary.SetBlob(payload, offset, keyBytes);                    // set key bytes
				offset += keyLength;
				BratazoBinary.SetUInt(payload, offset, valueLength);                 // set value length
				offset += 4;
				BratazoBinary.SetBlob(payload, offset, valueBytes);                  // set value bytes
				offset += valueLength;
			}

			return new BratazoBinary(header) { payload = new Payload(payload) };
		}


		/// <summary>
		/// Walks the length-prefixed entries until the offset reaches the payload end. It does not
		/// check bounds itself and relies on ValidateStringStringMapMessage having run first, as
		/// GetValidatedOB does for this major. A repeated key makes Dictionary.Add throw.
		/// </summary>
		public static Dictionary<string, string> StringStringMapMessage(BratazoBinary ob) {
			var map = new Dictionary<string, string>();
			byte[] payload = ob.payload.payloadData;

			uint offset = 0;
			while(offset < payload.Length) {
				uint keyLength = BratazoBinary.GetUInt(payload, offset);
				offset += 4;
				string key = BratazoBinary.BytesToString(BratazoBinary.GetBlob(payload, offset, keyLength));
				offset += keyLength;
				uint valueLength = BratazoBinary.GetUInt(payload, offset);
				offset += 4;
				string value = BratazoBinary.BytesToString(BratazoBinary.GetBlob(payload, offset, valueLength));
				offset += valueLength;

				map.Add(key, value);
			}

			return map;
		}


		/// <summary>
		/// Walks the same entry layout as the decoder but only moves the offset, returning false as
		/// soon as a length would run past the payload. An empty payload passes, since the loop
		/// never runs.
		/// </summary>
		public static bool ValidateStringStringMapMessage(BratazoBinary ob) {
			byte[] payload = ob.payload.payloadData;
			// Counts in ulong so adding a uint length read from the payload cannot wrap around.
			// With uint, a huge keyLength could wrap the offset back inside the array and pass.
			ulong length = (ulong)payload.Length;

			ulong offset = 0;
			while(offset < length) {
				if(offset + 4 > length) { return false; }           // Not enough data for key length
				uint keyLength = BratazoBinary.GetUInt(payload, (uint)offset);
				offset += 4;
				offset += keyLength;
				// Uses >= because a value-length field must still follow the key. Example: with a
				// 10-byte payload and keyLength 6, the offset becomes 10, so the payload is
				// rejected.
				if(offset >= length) { return false; }              // Not enough data for key
				if(offset + 4 > length) { return false; }           // Not enough data for value length

				uint valueLength = BratazoBinary.GetUInt(payload, (uint)offset);
				offset += 4;
				offset += valueLength;
				// Uses > because the last value may end exactly at the payload end. Example: a
				// 10-byte payload with keyLength 2 and valueLength 0 ends at offset 10 and is
				// valid.
				if(offset > length) { return false; }               // Not enough data for value
			}
			return true;
		}


		/// <summary>
		/// Same length-prefixed layout as StringStringMapMessage, except values are raw bytes
		/// written without conversion. A null value throws when its Length is read.
		/// </summary>
		public static BratazoBinary StringBlobMapMessage(Header header, Dictionary<string, byte[]> map) {
			header.major = Major.StringBlobMapMessage;

			int size = 0;
			foreach(var kvp in map) {
				size += 8;
				size += BratazoBinary.StringToBytes(kvp.Key).Length;
				size += kvp.Value.Length;
			}

			var payload = new byte[size];

			uint offset = 0;
			foreach(var kvp in map) {
				var keyBytes = BratazoBinary.StringToBytes(kvp.Key);
				var valueBytes = kvp.Value;
				var keyLength = (uint)keyBytes.Length;
				var valueLength = (uint)valueBytes.Length;

				BratazoBinary.SetUInt(payload, offset, keyLength);                   // set key length
				offset += 4;
				BratazoBinary.SetBlob(payload, offset, keyBytes);                    // set key bytes
				offset += keyLength;
				BratazoBinary.SetUInt(payload, offset, valueLength);                 // set value length
				offset += 4;
				BratazoBinary.SetBlob(payload, offset, valueBytes);                  // set value bytes
				offset += valueLength;
			}

			return new BratazoBinary(header) { payload = new Payload(payload) };
		}


		/// <summary>
		/// Bounds are not checked here either. GetValidatedOB runs ValidateStringBlobMapMessage
		/// first for this major, and the returned arrays are the ones produced by GetBlob.
		/// </summary>
		public static Dictionary<string, byte[]> StringBlobMapMessage(BratazoBinary ob) {
			var map = new Dictionary<string, byte[]>();
			byte[] payload = ob.payload.payloadData;

			uint offset = 0;
			while(offset < payload.Length) {
				uint keyLength = BratazoBinary.GetUInt(payload, offset);
				offset += 4;
				string key = BratazoBinary.BytesToString(BratazoBinary.GetBlob(payload, offset, keyLength));
				offset += keyLength;
				uint valueLength = BratazoBinary.GetUInt(payload, offset);
				offset += 4;
				byte[] value = BratazoBinary.GetBlob(payload, offset, valueLength);
				offset += valueLength;

				map.Add(key, value);
			}

			return map;
		}


		/// <summary>
		/// Same bounds walk as ValidateStringStringMapMessage; the two formats share one wire
		/// layout.
		/// </summary>
		public static bool ValidateStringBlobMapMessage(BratazoBinary ob) {
			byte[] payload = ob.payload.payloadData;
			ulong length = (ulong)payload.Length;

			ulong offset = 0;
			while(offset < length) {
				if(offset + 4 > length) { return false; }           // Not enough data for key length
				uint keyLength = BratazoBinary.GetUInt(payload, (uint)offset);
				offset += 4;
				offset += keyLength;
				if(offset >= length) { return false; }              // Not enough data for key
				if(offset + 4 > length) { return false; }           // Not enough data for value length

				uint valueLength = BratazoBinary.GetUInt(payload, (uint)offset);
				offset += 4;
				offset += valueLength;
				if(offset > length) { return false; }               // Not enough data for value
			}
			return true;
		}


		// Header: minor = GetAddressRequest
		// Header: user1 = ports
		public static BratazoBinary GetAdressRequest(uint clientPort) {
			// user1 carries the client's port and user2 the User2ID from the shared data
			// singleton, so the robot learns where to answer and who is asking.
			return HeaderOnlyMessage(new Header {
				minor = OBMinor.GET_ADDRESS_REQUEST,
				user1 = clientPort,
				user2 = (uint)SharedDataManager.Instance.Data.User2ID,
			});
		}

		public static void GetAdressRequest(BratazoBinary ob, out uint clientPort) {
			clientPort = ob.header.user1;
		}

		public static BratazoBinary GetAdressResponse(string robotID, string robotName, uint status) {
			return StringStringMapMessage(new Header { minor = OBMinor.GET_ADDRESS_RESPONSE, user1 = status }, new Dictionary<string, string> {
				{"RobotID",     robotID },
				{"RobotName",   robotName},
			});
		}

		/// <summary>
		/// Both keys are read with the dictionary indexer, so a response missing either one throws
		/// KeyNotFoundException instead of returning empty strings.
		/// </summary>
		public static void GetAdressResponse(BratazoBinary ob, out string robotID, out string robotName, out uint status) {
			Dictionary<string, string> map = StringStringMapMessage(ob);
			robotID = map["RobotID"];
			robotName = map["RobotName"];
			status = ob.header.user1;
		}


		// Header: minor = hello
		// Payload: deviceName -  utf8 + 0x00
		// Header: user1: Protokoll version
		public static BratazoBinary Hello(string deviceName, uint protocolVersion) {
			// The device name is the text payload and the protocol version rides in user1, so the
			// two travel in one message.
			return TextMessage(new Header { minor = OBMinor.HELLO, user1 = protocolVersion }, deviceName);
		}

		public static void Hello(BratazoBinary ob, out string deviceName, out uint protocolVersion) {
			deviceName = TextMessage(ob);
			protocolVersion = ob.header.user1;
		}


		// Header: minor = getRobotIDResponse
		// Payload: robotID - utf8 no length, it is 48 length in used
		// Header: user1 = status OK
		#region RobotId
		public static void RobotID(BratazoBinary ob, out uint sts, out string robotID) {
			// Status comes from user1 and the robot ID from the text payload.
			sts = ob.header.user1;
			robotID = TextMessage(ob);
		}
		#endregion


		// Header: minor = getFirmwareVersion
		public static BratazoBinary GetFirmwareVersion() {
			return HeaderOnlyMessage(new Header { minor = OBMinor.GET_FIRMWARE_VERSION });
		}

		// Header: minor = firmwareVersionResponse
		// Payload: "FirmwareVersionDist" = distributed  FirmwareVersion
		public static BratazoBinary FirmwareVersion(string firmwareVersion) {
			return StringStringMapMessage(new Header { minor = OBMinor.FIRMWARE_VERSION_RESPONSE }, new Dictionary<string, string> {
				{ "FirmwareVersionDist", firmwareVersion}
			});
		}

		/// <summary>
		/// Falls back to an empty string when "FirmwareVersionDist" is absent, and still hands back
		/// the whole map, so callers can read any extra keys the robot sent.
		/// </summary>
		public static void FirmwareVersion(BratazoBinary ob, out string firmwareVersion, out Dictionary<string, string> allInformation) {
			Dictionary<string, string> map = StringStringMapMessage(ob);
			firmwareVersion = map.ContainsKey("FirmwareVersionDist") ? map["FirmwareVersionDist"] : string.Empty;
			allInformation = map;
		}

		public static string FirmwareVersion(this BratazoBinary ob) {
			var map = OB.StringStringMapMessage(ob);
			if(!map.ContainsKey("FirmwareVersionDist")) { return string.Empty; }
			return map["FirmwareVersionDist"];
		}

		/// <summary>
		/// Reads the "CloudHostServer" entry from the same string map as the firmware version,
		/// returning an empty string when it is missing.
		/// </summary>
		public static string CloudHostServer(this BratazoBinary ob) {
			var map = OB.StringStringMapMessage(ob);
			if(!map.ContainsKey("CloudHostServer")) { return string.Empty; }
			return map["CloudHostServer"];
		}

		public static Dictionary<string, string> FirmwareVersionInfo(this BratazoBinary ob) {
			return OB.StringStringMapMessage(ob);
		}


		// Heartbeat and connection establishing messages

		// Used to keep robot in connection mode
		// Send from app at least every minute
		// Robot Response with pong
		public static BratazoBinary Ping() {
			return HeaderOnlyMessage(new Header { minor = OBMinor.PING });
		}
		public static BratazoBinary Pong() {
			return HeaderOnlyMessage(new Header { minor = OBMinor.PONG });
		}


		// Header: minor = GetNetworksList
		public static BratazoBinary GetNetworksList() {
			return HeaderOnlyMessage(new Header { minor = OBMinor.GET_NETWORKS_LIST });
		}

		// Header: minor = NetworksList
		// Payload: bytes 32 , unique networkKeys
		#region Networks List

		public static BratazoBinary NetworksList(List<byte[]> networks) {
			// Uses the list index as a string key, because the blob map needs string keys and the
			// list has none.
			Dictionary<string, byte[]> map = new Dictionary<string, byte[]>();
			for(int i = 0; i < networks.Count; i++) {
				map.Add(i.ToString(), networks[i]);
			}
			return StringBlobMapMessage(new Header() { minor = OBMinor.NETWORKS_LIST }, map);
		}


		/// <summary>
		/// Rebuilds a list from the map in key order and then drops byte-for-byte duplicates,
		/// keeping the first copy of each. The duplicate check compares each entry with every kept
		/// one, so its cost grows with the square of the count.
		/// </summary>
		public static void NetworksList(BratazoBinary ob, out List<byte[]> networks) {
			Dictionary<string, byte[]> map = StringBlobMapMessage(ob);

			List<byte[]> nets = new List<byte[]>();
			foreach(string key in map.Keys.OrderBy(a => { return a; })) { nets.Add(map[key]); }

			networks = new List<byte[]>();
			foreach(byte[] n in nets) {
				bool add = true;
				foreach(byte[] net in networks) {
					if(n.SequenceEqual(net)) {
						add = false;
						break;
					}
				}
				if(add) { networks.Add(n); }
			}
		}

		#endregion

		// Header: minor = setHomeWIFIClearRequest
		// Payload: "SSID" The ssid of the neteork
		// Payload: "NetworkKey" The key fo the network
		public static BratazoBinary SetHomeWIFIClearRequest(byte[] SSID, byte[] networkKey, uint cloudID) {
			// SSID and key are sent as raw bytes, not strings, so any bytes pass through
			// unchanged. The cloud ID travels in user1.
			return StringBlobMapMessage(new Header { minor = OBMinor.SET_HOME_WIFI_CLEAR_REQUEST, user1 = cloudID }, new Dictionary<string, byte[]> {
				{"SSID", SSID },
				{"NetworkKey", networkKey }
			});
		}

		/// <summary>
		/// Both entries are read with the indexer, so a request missing either key throws
		/// KeyNotFoundException.
		/// </summary>
		public static void SetHomeWIFIClearRequest(BratazoBinary ob, out byte[] SSID, out byte[] networkKey) {
			Dictionary<string, byte[]> map = StringBlobMapMessage(ob);
			SSID = map["SSID"];
			networkKey = map["NetworkKey"];
		}


		// Header: minor = setHomeWIFIResponse
		// no payload
		public static BratazoBinary SetHomeWIFIClearResponse() {
			return HeaderOnlyMessage(new Header { minor = OBMinor.SET_HOME_WIFI_RESPONSE });
		}


		// Header: minor = HomeWifiSetupDone

		public static BratazoBinary HomeWifiSetupDone() {
			return HeaderOnlyMessage(new Header { minor = OBMinor.HOME_WIFI_SETUP_DONE });
		}


		// Set robot name request and event
		// Header: minor = setRobotName
		// Payload: robotName
		#region RobotName
		public static BratazoBinary SetRobotNameRequest(string robotName, uint sts) {
			return TextMessage(new Header { minor = OBMinor.SET_ROBOT_NAME_REQUEST, user1 = sts }, robotName);
		}

		public static void SetRobotNameRequest(BratazoBinary ob, out string robotName, out uint sts) {
			robotName = TextMessage(ob);
			sts = ob.header.user1;
		}

		// Header: minor = getRobotName
		public static BratazoBinary RobotNameRequest() {
			return HeaderOnlyMessage(new Header { minor = OBMinor.GET_ROBOT_NAME_REQUEST });
		}


		// Header: minor = robotName
		// Payload: robot name
		public static BratazoBinary RobotNameEvent(string name) {
			return TextMessage(new Header { minor = OBMinor.ROBOT_NAME_EVENT }, name);
		}

		public static void RobotNameEvent(BratazoBinary ob, out string name) {
			name = TextMessage(ob);
		}


		public static string  RobotName(this BratazoBinary ob) {
			return TextMessage(ob);
		}

		#endregion



		// Header: minor = SET_ROBOT_CLOUDPASSWORD_CLEAR_REQUEST
		// Payload: password
		public static BratazoBinary SetRobotCloudPasswordClearRequest(string password) {
			return TextMessage(new Header { minor = OBMinor.SET_ROBOT_CLOUDPASSWORD_CLEAR_REQUEST }, password);
		}

		public static void SetRobotCloudPasswordClearRequest(BratazoBinary ob, out string password) {
			password = TextMessage(ob);
		}


		public static BratazoBinary SetRobotPasswordResponse() {
			return HeaderOnlyMessage(new Header { minor = OBMinor.SET_ROBOT_CLOUDPASSWORD_RESPONSE });
		}


		public static BratazoBinary CleaningCommandRequest(CleaningCommand command) {
			// The command enum is cast to uint into user1, and the reading overload casts it back.
			// Values outside the enum are not rejected.
			return HeaderOnlyMessage(new Header { minor = OBMinor.CLEANING_COMMAND_REQUEST, user1 = (uint)command });
		}

		public static void CleaningCommandRequest(BratazoBinary ob, out CleaningCommand command) {
			command = (CleaningCommand)ob.header.user1;
		}


		public static BratazoBinary CleaningCommandResponse() {
			// Always answers with status OK in user1; no failure response is built here.
			return HeaderOnlyMessage(new Header { minor = OBMinor.CLEANING_COMMAND_RESPONSE, user1 = OB.Sts.OK });
		}


		public static BratazoBinary RobotStatusEvent(RobotStatus robotStatus) {
			return HeaderOnlyMessage(new Header { minor = OBMinor.ROBOT_STATUS_EVENT, user1 = (uint)robotStatus });
		}

		public static void RobotStatusEvent(BratazoBinary ob, out RobotStatus status) {
			status = (RobotStatus)ob.header.user1;
		}

		public static RobotStatus RobotStatus(this BratazoBinary ob) {
			return (RobotStatus)ob.header.user1;
		}


		// Header: minor = getBatteryStatusRequest
		// Battery status event is sent periodically by robot as well
		public static BratazoBinary BatteryStatusRequest() {
			return HeaderOnlyMessage(new Header { minor = OBMinor.GET_BATTERY_STATUS_REQUEST });
		}

		// Header: minor = batteryStatusEvent
		// Header: user1 = BatterySTatus
		public static BratazoBinary BatteryStatusEvent(BatteryStatus batteryStatus) {
			return HeaderOnlyMessage(new Header { minor = OBMinor.BATTERY_STATUS_EVENT, user1 = (uint)batteryStatus });
		}

		/// <summary>
		/// Casting user1 to the enum keeps any value, even one with no named member.
		/// </summary>
		public static void BatteryStatusEvent(BratazoBinary ob, out BatteryStatus batteryStatus) {
			try {
				batteryStatus = (BatteryStatus)ob.header.user1;
			} catch {
				batteryStatus = BatteryStatus.Normal;
			}
		}

		public static BatteryStatus GetBatteryStatus(this BratazoBinary ob) {
			try {
				return (BatteryStatus)ob.header.user1;
			} catch {
				return BatteryStatus.Normal;
			}
		}


		// Header: minor = GET_SCHEDULE_REQUEST
		public static BratazoBinary GetScheduleRequest() {
			return HeaderOnlyMessage(new Header { minor = OBMinor.GET_SCHEDULE_REQUEST });
		}

		public static BratazoBinary SetScheduleRequest(RobotScheduleObject schedule) {
			// FactoryHelper turns the schedule into an int-to-int map, which is sent in the
			// keys-then-values layout.
			var map = FactoryHelper.ScheduleToMap(schedule);
			return IntIntMapMessage(new Header { minor = OBMinor.SET_SCHEDULE_REQUEST }, map);
		}

		/// <summary>
		/// Unlike ScheduleEvent, this reader returns the schedule without checking IsValid.
		/// </summary>
		public static void SetScheduleRequest(BratazoBinary ob, out RobotScheduleObject cleaningDays) {
			Dictionary<int, int> map = IntIntMapMessage(ob);
			cleaningDays = FactoryHelper.MapToSchedule(map);
		}


		// Header: minor = SCHEDULE_EVENT
		public static BratazoBinary ScheduleEvent(RobotScheduleObject schedule) {
			var map = FactoryHelper.ScheduleToMap(schedule);
			return IntIntMapMessage(new Header { minor = OBMinor.SCHEDULE_EVENT }, map);
		}

		/// <summary>
		/// Throws when the decoded schedule is not valid, including its ToStringExtension text in
		/// the message, so a bad schedule never reaches the caller.
		/// </summary>
		public static void ScheduleEvent(BratazoBinary ob, out RobotScheduleObject schedule) {
			Dictionary<int, int> map = IntIntMapMessage(ob);
			schedule = FactoryHelper.MapToSchedule(map);
			if(!schedule.IsValid) {
				throw new Exception("Invalid schedule recieved from robot " + schedule.ToStringExtension());
			}
		}


		/// <summary>
		/// Formats each day as on or off followed by hour and minute, with no zero padding.
		/// Example: an enabled day at hour 8, minute 5 gives "on 8:5".
		/// </summary>
		public static string ToStringExtension(this RobotScheduleObject schedule) {
			return string.Join(", ", schedule.Days.Select(d => (d.Enabled ? "on " : "off ") + d.Hour + ":" + d.Minute));
		}

		/// <summary>
		/// Extension form of the ScheduleEvent reader: decodes the int map, checks IsValid, and
		/// throws on an invalid schedule.
		/// </summary>
		public static RobotScheduleObject RobotScheduleObject(this BratazoBinary ob) {
			var map = IntIntMapMessage(ob);
			var res = FactoryHelper.MapToSchedule(map);
			if(!res.IsValid) {
				throw new Exception("Invalid schedule recieved from robot " + res.ToStringExtension());
			}
			return res;
		}






		///  This really sets cloud password or local password
		public static BratazoBinary SetLocalRobotPasswordRequest(string password) {
			return TextMessage(new Header { minor = OBMinor.SET_LOCAL_ROBOT_PASSWORD_REQUEST }, password);
		}

		public static void SetLocalRobotPasswordRequest(BratazoBinary ob, out string password) {
			password = TextMessage(ob);
		}




		public static BratazoBinary SetLocalRobotPasswordResponse() {
			return HeaderOnlyMessage(new Header { minor = OBMinor.SET_LOCAL_ROBOT_PASSWORD_RESPONSE });
		}



		// Header: minor = COMPLETE_SETUP_DONE
		public static BratazoBinary CompleteSetupDone() {
			return HeaderOnlyMessage(new Header { minor = OBMinor.COMPLETE_SETUP_DONE });
		}



		// Header: minor: LOCAL_ROBOT_PASSWORD
		// Payload: password
		public static BratazoBinary LocalRobotPassword(string password) {
			return TextMessage(new Header { minor = OBMinor.LOCAL_ROBOT_PASSWORD }, password);
		}

		public static void LocalRobotPassword(BratazoBinary ob, out string password) {
			password = TextMessage(ob);
		}


		// Header: minor: LOCAL_ROBOT_PASSWORD_RESPONSE
		// Header: user1:
		//      0: Unknow state
		//      1: Ok
		//      2: Not ok
		public static BratazoBinary LocalRobotPasswordResponse(bool ok) {
			// true sends Sts.OK (1) and false sends Sts.NOK (2), so 0 never appears from this
			// builder.
			return HeaderOnlyMessage(new Header { minor = OBMinor.LOCAL_ROBOT_PASSWORD_RESPONSE, user1 = ok ? Sts.OK : Sts.NOK });
		}

		public static void LocalRobotPasswordResponse(BratazoBinary ob, out bool ok) {
			// Only OK counts as success, so a 0 (unknown state) and a 2 both read as false.
			ok = ob.header.user1 == Sts.OK;
		}

		public static bool IsLocalRobotPasswordOK(this BratazoBinary ob) {
			return ob.header.user1 == Sts.OK;
		}



		// Header: minor = COOKIE_SIGN_REQUEST
		// Header: user1 = Nothing - NOTE good security leak to sign cookie headers ?
		// Payload: Alphnumeric Cookie 5 characters
		public static BratazoBinary SignCookieRequest(string cookie) {
			return TextMessage(new Header { minor = OBMinor.COOKIE_SIGN_REQUEST }, cookie);
		}

		public static void SignCookieRequest(BratazoBinary ob, out string cookie) {
			cookie = TextMessage(ob);
		}

		// Header: minor = COOKIE_SIGN_RESPONSE
		// Header: user1 =  - NOTE  good security leak to sign cookie headers ?
		//                  - In the validation step there will be required that we have a sign cookie response
		// Payload: " Signature" = signature blob
		public static BratazoBinary SignCookieResponse(byte[] signature) {
			// Must be a string-to-blob map under "Signature", because GetValidatedOB rejects a
			// cookie sign response in any other form or with an empty signature.
			return StringBlobMapMessage(new Header { minor = OBMinor.COOKIE_SIGN_RESPONSE }, new Dictionary<string, byte[]> {
				{ "Signature", signature }
			});
		}

		public static void SignCookieResponse(BratazoBinary ob, out byte[] signature) {
			Dictionary<string, byte[]> map = StringBlobMapMessage(ob);
			// The "Signature" key's presence and length are enforced only when the message came
			// through GetValidatedOB; otherwise a missing key throws here.
			signature = map["Signature"];
		}


		// Header: minor = getRobotStatusRequest
		public static BratazoBinary GetRobotStatusRequest() {
			return HeaderOnlyMessage(new Header { minor = OBMinor.GET_ROBOT_STATUS_REQUEST });
		}


		// Header: minor = setTimeZone
		public static BratazoBinary SetTimeZone(string timezone) {
			return TextMessage(new Header { minor = OBMinor.SET_TIME_ZONE }, timezone);
		}


		// Header: minor = GetMessageListRequest
		public static BratazoBinary GetMessageListRequest() {
			return HeaderOnlyMessage(new Header { minor = OBMinor.GET_MESSAGE_LIST_REQUEST });
		}

		public static BratazoBinary AcknowledgeMessageRequest(uint messageID) {
			return HeaderOnlyMessage(new Header {
				minor = OBMinor.ACKNOWLEDGE_MESSAGE_REQUEST,
				user1 = messageID
			});
		}

		public static void AcknowledgeMessageRequest(BratazoBinary ob, out uint messageID) {
			messageID = ob.header.user1;
		}

		public static BratazoBinary AcknowledgeMessageResponse(bool ok) {
			// Same status encoding as LocalRobotPasswordResponse: OK for true, NOK for false.
			return HeaderOnlyMessage(new Header { minor = OBMinor.ACKNOWLEDGE_MESSAGE_RESPONSE, user1 = ok ? Sts.OK : Sts.NOK });
		}

		public static void AcknowledgeMessageResponse(BratazoBinary ob, out bool ok) {
			ok = ob.header.user1 == Sts.OK;
		}

		// Header: minor = GetRobotSettingsRequest
		public static BratazoBinary GetRobotSettingsRequest() {
			return HeaderOnlyMessage(new Header { minor = OBMinor.GET_ROBOT_SETTINGS_REQUEST });
		}

		// Header: minor = GetCapabilitiesRequest
		public static BratazoBinary GetCapabilitiesRequest() {
			return HeaderOnlyMessage(new Header { minor = OBMinor.GET_CAPABILITIES_REQUEST });
		}

		// Header: minor = GetPowerModeRequest
		public static BratazoBinary GetPowerLevelRequest() {
			return HeaderOnlyMessage(new Header { minor = OBMinor.GET_POWER_MODE_REQUEST });
		}

		public static MessageList MessageList(this BratazoBinary ob) {
			return OB.JsonMessage<MessageList>(ob);
		}

		public static RobotSettings RobotSettings(this BratazoBinary ob) {
			return OB.JsonMessage<RobotSettings>(ob);
		}

		public static BratazoBinary SetRobotSettingsRequest(RobotSettings robotSettings) {
			// Settings travel as JSON text, and the RobotSettings extension reads them back with
			// default Json.NET settings.
			return OB.JsonMessage(new Header { minor = OBMinor.SET_ROBOT_SETTINGS_REQUEST }, robotSettings);
		}

		public static PowerLevel PowerLevel(this BratazoBinary ob) {
			// Power level is read straight from user1, the same field SetPowerLevelRequest writes.
			return (PowerLevel)ob.header.user1;
		}

		public static RobotCapabilities Capabilities(this BratazoBinary ob) {
			// The JSON is read into the RobotCapabilitiesEx wrapper, and only its Capabilities
			// property is returned.
			return OB.JsonMessage<RobotCapabilitiesEx>(ob).Capabilities;
		}

		public static BratazoBinary SetPowerLevelRequest(PowerLevel level) {
			return HeaderOnlyMessage(new Header { minor = OBMinor.SET_POWER_MODE_REQUEST, user1 = (uint)level });
		}


		public static class GAR {                               // Get Address Response
			public static uint NORMAl = 0;
			public static uint SETUP = 1;
			public static uint SETUP_PHASE2 = 2;
			public static uint BUSY = 3;
		}

		/// <summary>
		/// The builders above write these values into header.major. GetValidatedOB checks the
		/// payload layout only for 5 and 6.
		/// </summary>
		public static class Major {
			public const int HeaderOnlyMessage = 1;
			public const int TextMessage = 2;
			public const int IntIntMapMessage = 3;
			public const int BlobMessage = 4;
			public const int StringBlobMapMessage = 5;
			public const int StringStringMapMessage = 6;
		}


		/// <summary>
		/// Status values used in user1. Readers test only for OK, so any other value means failure.
		/// </summary>
		public static class Sts {
			public const uint OK = 1;
			public const uint NOK = 2;
		}

	}
}
