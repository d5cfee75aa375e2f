/*
 * Wraps a TCP socket with an asynchronous, length-prefixed message protocol. Each frame is a
 * 4-byte length in the configured Endian, which does not count itself, then a sign flag byte, then
 * the rest. Receive and ReadCallback form a loop that collects bytes in inBuffer, splits out whole
 * frames, can verify and strip an 8-byte hash, and raises OnReceiveMessage. Send queues messages
 * and batches everything queued into one BeginSend, with sendBusy allowing only one send in
 * flight. The volatile sending, receiving and connecting flags let Disconnected wait until each
 * pending operation has seen disconnecting before it calls BeginDisconnect, after which
 * FinishDisconnect closes and releases the socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using Galsavel.Framework.Collections;
using Galsavel.Framework.Threading;
using Microsoft.Xna.Framework;

namespace Galsavel.Framework.Networking
{
	public class ASyncSocket : IDisposable
	{
		protected const int initialBufferSize = 1024;
		private Socket socket;
		private Socket listenSocket;
		/// <summary>
		/// Count of unparsed bytes held at the start of inBuffer; the next BeginReceive writes
		/// after them.
		/// </summary>
		protected volatile int bufferSize;
		protected volatile byte[] inBuffer = new byte[initialBufferSize];
		protected volatile byte[] outBuffer = new byte[initialBufferSize];
		
		/// <summary>
		/// True from the BeginSend in Send until SendCallback finishes, so at most one send is in
		/// flight and outBuffer is not rewritten while it is being sent.
		/// </summary>
		protected volatile bool sendBusy;
		
		private bool noDelay = false;
		
		private volatile bool signMessages;
		private volatile byte[] key;

		private volatile bool sending;
		private volatile bool receiving;
		private volatile bool connecting;
		/// <summary>
		/// Set by the first Disconnected call and never cleared; Receive and Send check it to stop
		/// starting new operations.
		/// </summary>
		private volatile bool disconnecting;
		/// <summary>
		/// Ensures BeginDisconnect is issued at most once, even though every finishing operation
		/// calls Disconnected again.
		/// </summary>
		private volatile bool beginDisconnectCalled;
		private volatile bool isDisposed;

		private volatile SocketException disconnectReason;

		private Lock recvLock = new Lock();
		private Lock sendLock = new Lock();
		private Lock disconnectLock = new Lock();
		private volatile LockFreeQueue<INetworkMessage> outMessages = new LockFreeQueue<INetworkMessage>();
		private Endian endian;
		/// <summary>
		/// Weak reference to the closed Socket, read by IsGarbageCollected.
		/// </summary>
		private WeakReference gcRef;

		public event SocketReceiveMessageDelegate OnReceiveMessage;
		public event SocketConnectedDelegate OnConnect;
		public event SocketDisconnectedDelegate OnDisconnect;
		public event SocketReceiveConnectionDelegate OnReceiveConnection;
		public event MessageSignMismatch OnMessageSignMismatch;

		public ASyncSocket() : 
			this(null)
		{ }

		public ASyncSocket(Socket socket)
		{
			this.socket = socket;
			if(socket != null)
			{
				socket.NoDelay = noDelay;
			}
		}

		/// <summary>
		/// Starts one asynchronous read into the free tail of inBuffer. Once disconnecting is set
		/// it clears receiving and calls Disconnected again instead, so the receive loop ends and
		/// the disconnect can go ahead. The catch blocks take the same route by calling
		/// Disconnected and then Receive.
		/// </summary>
		public void Receive()
		{
			if(disconnecting)
			{
				receiving = false;
				Disconnected(null);
				return;
			}

			receiving = true;

			try
			{
				socket.BeginReceive(inBuffer, bufferSize, inBuffer.Length - bufferSize, SocketFlags.None, new AsyncCallback(ReadCallback), null);
			}
			catch(SocketException ex)
			{
				Disconnected(ex);
				Receive();
			}
			catch(Exception)
			{
				Disconnected(null);
				Receive();
			}
		}

		/// <summary>
		/// Completes a read and parses as many whole frames as the buffer holds. A zero-byte read
		/// means the peer closed the connection, and fewer than 4 bytes cannot hold a length, so in
		/// that case it simply reads again.
		/// </summary>
		public void ReadCallback(IAsyncResult ar)
		{
			int bytesReceived = 0;

			try
			{
				bytesReceived = socket.EndReceive(ar);
			}
			catch(SocketException ex)
			{
				Disconnected(ex);
				Receive();
				return;
			}
			catch(Exception)
			{
				Disconnected(null);
				Receive();
				return;
			}

			receiving = false;

			if(bytesReceived <= 0)
			{
				Disconnected(null);
				Receive();
				return;
			}

			bufferSize += bytesReceived;

			if(bufferSize < 4)
			{
				Receive();
				return;
			}

			int length = inBuffer.ToInt32(0, endian);

			//Increase size of buffer if too small
			if(length + 4 > inBuffer.Length)
			{
				// Grows in steps of initialBufferSize until the first frame fits: a length of 3000
				// needs 3004 bytes, so 1024 becomes 2048 and then 3072. It then reads again rather
				// than parsing, because that frame cannot be complete yet.
				int newBufferLength = inBuffer.Length + initialBufferSize;
				while(newBufferLength < length + 4)
					newBufferLength += initialBufferSize;

				byte[] tempBuffer = new byte[newBufferLength];
				Buffer.BlockCopy(inBuffer, 0, tempBuffer, 0, inBuffer.Length);
				inBuffer = tempBuffer;
				Receive();
				return;
			}

			int i = 0;
			// Walks frames from offset i, each needing 4 length bytes plus length body bytes. With
			// bufferSize 30 and two frames of length 10, i goes 0, 14, 28, and the last 2 bytes
			// are kept as a partial header.
			while(4 + i <= bufferSize)
			{
				length = inBuffer.ToInt32(i, endian);
				if(4 + i + length <= bufferSize)
				{
					byte[] message;
					try
					{
						// length+4 so the copy keeps its own length prefix.
						message = ReadMessage(i, length+4);
					}
					catch(ASyncSocketException)
					{
						// ReadMessage throws ASyncSocketException when SignMismatch uses the Throw
						// behaviour, and that ends the connection.
						Disconnected(null);
						Receive();
						return;
					}

					if(message != null && OnReceiveMessage != null) OnReceiveMessage(this, message);

					i += 4 + length;
				}
				else
				{
					break;
				}
			}

			// Bytes of an incomplete frame move to the front so the next read appends to them.
			if(i < bufferSize)
			{
				bufferSize = (bufferSize - i);
				Buffer.BlockCopy(inBuffer, i, inBuffer, 0, bufferSize); //copy unreceived data to start
				Receive();
			}
			else
			{
				bufferSize = 0;
				Receive();
			}
		}

		/// <summary>
		/// Copies one whole frame out of inBuffer and applies the signing rules. A frame flagged as
		/// signed counts as a mismatch while signing is off, and while signing is on CheckSign must
		/// accept it. Returns null when the mismatch is ignored or causes a disconnect, so the
		/// caller raises no event.
		/// </summary>
		private byte[] ReadMessage(int offset, int length)
		{
			var message = new byte[length];
			Buffer.BlockCopy(inBuffer, offset, message, 0, length);

			if(!SignMessages && message[4] == 1)
			{
				SignMismatch();
				return null;
			}

			if(SignMessages)
			{
				byte[] unsignedMsg;
				if(!CheckSign(message, out unsignedMsg))
				{
					SignMismatch();
					return null;
				}

				return unsignedMsg;
			}

			return message;
		}

		/// <summary>
		/// Lets OnMessageSignMismatch choose the reaction. With no handler the default is to throw,
		/// and ReadCallback turns that into a disconnect.
		/// </summary>
		internal void SignMismatch()
		{
			var behavior = SignMismatchBehavior.Throw;
			if(OnMessageSignMismatch != null)
				behavior = OnMessageSignMismatch(this);

			switch(behavior)
			{
				case SignMismatchBehavior.Disconnect:
					Disconnected(null);
					break;
				case SignMismatchBehavior.Ignore:
					break;
				case SignMismatchBehavior.Throw:
				default:
					throw new ASyncSocketException("Sign mismatch in network message occurred.");
			}
		}

		/// <summary>
		/// A frame with flag 0 passes unchanged. For a signed frame it rebuilds the frame as it was
		/// before SignMessage, removing the hash bytes and reducing the length by 8. It then
		/// compares the stored 8 bytes with a fresh hash of that rebuilt frame, keyed with key.
		/// </summary>
		private bool CheckSign(byte[] message, out byte[] unsignedMsg)
		{
			if(message[4] == 0)
			{
				unsignedMsg = message;
				return true;
			}
				
			int length = message.ToInt32(0, endian);
			byte[] hash = new byte[8];
			//Copy hash only
			Buffer.BlockCopy(message, 5, hash, 0, hash.Length);

			// length counts the flag byte, the hash and the payload; removing the hash gives the
			// unsigned length, so a signed length of 18 becomes 10.
			length -= hash.Length;

			byte[] unsigned = new byte[length+4];

			//Revert the length
			BinConverter.WriteBytes(unsigned, 0, length, endian);
			unsigned[4] = message[4]; //sign flag

			//Copy rest of msg (sign flag is always 1)
			Buffer.BlockCopy(message, 5+hash.Length, unsigned, 5, length-1);

			unsignedMsg = unsigned;
			var hasher = new SipHash(key, 2, 4);

			if(hash.SequenceEqual(hasher.ComputeHash(unsigned)))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Marks the frame as signed, hashes it, then inserts the 8-byte hash right after the flag
		/// byte and raises the length by 8. An unsigned frame of length 10, 14 bytes in all,
		/// becomes length 18 and 22 bytes. The hash covers the frame with flag 1 and its original
		/// length, which is exactly what CheckSign rebuilds.
		/// </summary>
		private byte[] SignMessage(byte[] data)
		{
			int length = data.ToInt32(0, endian);
			data[4] = 1;

			var hasher = new SipHash(key, 2, 4);
			var hash = hasher.ComputeHash(data);

			if(hash.Length != 8)
				throw new ASyncSocketException("Unexpected hash length, excepted "+ 8 +" bytes, got "+ hash.Length +".");

			int newLength = length + hash.Length;

			byte[] newData = new byte[4 + newLength];
			BinConverter.WriteBytes(newData, 0, newLength, endian);
			newData[4] = data[4]; //Sign flag

			//Append original hash
			Buffer.BlockCopy(hash, 0, newData, 5, hash.Length);

			//Copy rest of msg (sign flag is always 1)
			Buffer.BlockCopy(data, 5, newData, 5+hash.Length, length-1);

			return newData;
		}

		/// <summary>
		/// Queues message, where null only flushes, and, if no send is in flight, drains the whole
		/// queue into outBuffer for one BeginSend. sendBusy is checked again inside sendLock
		/// because another thread may start a send between the first check and taking the lock.
		/// Once disconnecting is set and nothing is in flight, it clears sending and calls
		/// Disconnected instead.
		/// </summary>
		public void Send(INetworkMessage message)
		{
			if(disconnecting && !sendBusy)
			{
				sending = false;
				Disconnected(null);
				return;
			}

			sending = true;

			if(message != null)
				outMessages.Enqueue(message);

			if(!sendBusy)
			{
				using(sendLock.Enter())
				{
					if(!sendBusy && !outMessages.IsEmpty)
					{
						sendBusy = true;

						int bufferIndex = 0;

						while(!outMessages.IsEmpty)
						{
							var msg = outMessages.Dequeue();
							// Each message is serialized in this socket's byte order, replacing
							// whatever order it had.
							msg.Endian = this.endian;

							var bytes = msg.ToBinary();

							if(SignMessages && !msg.DoNotSign)
								bytes = SignMessage(bytes);

							// Grows outBuffer in steps of initialBufferSize and keeps the bytes
							// already batched. With bufferIndex 900, a 300-byte message needs
							// 1200, so 1024 becomes 2048.
							if(bufferIndex + bytes.Length > outBuffer.Length)
							{
								var newBufferSize = outBuffer.Length + initialBufferSize;
								while(bufferIndex + bytes.Length > newBufferSize)
									newBufferSize += initialBufferSize;

								byte[] newDataBuffer = new byte[newBufferSize];

								Buffer.BlockCopy(outBuffer, 0, newDataBuffer, 0, bufferIndex); //bump existing data over
								Buffer.BlockCopy(bytes, 0, newDataBuffer, bufferIndex, bytes.Length); //add the packet we're currently on

								outBuffer = newDataBuffer; //setup the buffer for new packets.
							}

							Buffer.BlockCopy(bytes, 0, outBuffer, bufferIndex, bytes.Length); //add the packet to the buffer
							bufferIndex += bytes.Length;
						}

						try
						{
							socket.BeginSend(outBuffer, 0, bufferIndex, SocketFlags.None, new AsyncCallback(SendCallback), null);
						}
						catch(SocketException ex)
						{
							Disconnected(ex);
							Send(null);
							return;
						}
						catch(Exception)
						{
							Disconnected(null);
							Send(null);
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Finishes the send in flight, clears sendBusy and calls Send(null). That sends messages
		/// queued in the meantime or, when disconnecting, lets Send report back to Disconnected.
		/// </summary>
		private void SendCallback(IAsyncResult ar)
		{
			using(sendLock.Enter())
			{
				try
				{
					socket.EndSend(ar); //Probably don't need to lock here, since none of this will be called unless sendBusy is true.
				}
				catch(SocketException ex)
				{
					Disconnected(ex);
				}
				catch(Exception)
				{
					Disconnected(null);
				}

				sendBusy = false;
				Send(null);
			}
		}

		/// <summary>
		/// Shared shutdown path, reached from Disconnect, Dispose and every failing or finishing
		/// operation. Only the first call shuts the socket down, records the reason and raises
		/// OnDisconnect. Later calls check whether any send, receive or connect is still pending;
		/// once none is, BeginDisconnect starts, and if starting it fails the disconnect finishes
		/// at once through FinishDisconnect.
		/// </summary>
		private void Disconnected(SocketException reason)
		{
			using(disconnectLock.Enter())
			{
				if(!disconnecting)
				{
					try
					{
						socket.Shutdown(SocketShutdown.Both);
					}
					catch{}

					disconnectReason = reason;

					if(OnDisconnect != null) OnDisconnect(this, (reason != null)?reason.Message:null);
				}

				disconnecting = true;

				/*Stop sending or receiving before disconnect
				 *This won't do anything in situations where
				 *the message is already in the process */
				if(sending)
					Send(null); //Force send to continue so BeginDisconnect is called. (Greater risk of exception in Send)

				if(!sending && !receiving && !connecting && !beginDisconnectCalled)
				{
					beginDisconnectCalled = true;

					try
					{
						socket.Shutdown(SocketShutdown.Both);
						socket.BeginDisconnect(false, new AsyncCallback(DisconnectCallback), null);
					}
					catch(SocketException)
					{
						//There is a SocketException if the connection was never receiving, so the disconnect callback was never called
						FinishDisconnect();
					}
					catch
					{
						FinishDisconnect();
					}
				}
			}
		}

		/// <summary>
		/// EndDisconnect errors are ignored because the socket is closed afterwards either way.
		/// </summary>
		private void DisconnectCallback(IAsyncResult ar)
		{
			try
			{
				socket.EndDisconnect(ar);
			}
			catch{}

			FinishDisconnect();
		}

		/// <summary>
		/// Marks the instance disposed and keeps only a weak reference to the Socket, so
		/// IsGarbageCollected can tell when it has been collected. Then closes and disposes it and
		/// clears socket, so Connected returns false.
		/// </summary>
		private void FinishDisconnect()
		{
			isDisposed = true;
			gcRef = new WeakReference(socket);

			try
			{
				socket.Close();
			}
			catch{}

			try
			{
				socket.Dispose();
			}
			catch{}

			socket = null;
		}

		public void Disconnect()
		{
			Disconnected(null);
		}

		/// <summary>
		/// Starts an asynchronous IPv4 TCP connect. A call while a connect is pending is ignored,
		/// and one while connected throws. A host that is not an IP literal is resolved through
		/// DNS, and the first IPv4 address in the result is used.
		/// </summary>
		public void ConnectTo(string host, int port)
		{
			if(Connected)
				throw new ASyncSocketException("Already connected.");
				
			if(connecting) return;
			
			IPAddress addr;
			if(!IPAddress.TryParse(host, out addr))
			{
				var entry = Dns.GetHostEntry(host);
				foreach(var _addr in entry.AddressList)
				{
					if(IPAddress.Parse(_addr.ToStringInvariant()).AddressFamily == AddressFamily.InterNetwork)
					{
						addr = _addr;
						break;
					}
				}
			}

			var endPoint = new IPEndPoint(addr, port);

			connecting = true;
			// Each connect creates a fresh socket, which takes the stored NoDelay value.
			socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			socket.NoDelay = noDelay;

			try
			{
				socket.BeginConnect(endPoint, new AsyncCallback(ConnectCallback), null);
			}
			catch(SocketException ex)
			{
				connecting = false;
				Disconnected(ex);
			}
			catch(Exception)
			{
				connecting = false;
				Disconnected(null);
			}
		}

		/// <summary>
		/// On success raises OnConnect before the receive loop starts, so handlers are attached
		/// before any message arrives. On failure connecting is cleared first, so Disconnected is
		/// not held waiting for it.
		/// </summary>
		private void ConnectCallback(IAsyncResult ar)
		{
			try
			{
				socket.EndConnect(ar);
				connecting = false;
			}
			catch(SocketException ex)
			{
				connecting = false;
				Disconnected(ex); //Dont care about it from here
				return;
			}
			catch(Exception)
			{
				connecting = false;
				Disconnected(null); //Dont care about it from here
				return;
			}

			ConnectedToEndPoint();
			Receive();
		}

		private void ConnectedToEndPoint()
		{
			if(OnConnect != null)
				OnConnect(this, socket.RemoteEndPoint);
		}

		/// <summary>
		/// Binds and listens on host and port, resolving names the same way as ConnectTo, and
		/// starts accepting with the listening socket passed as the async state.
		/// </summary>
		public void Listen(string host, int port, int backLog = 100)
		{
			IPAddress addr;
			if(!IPAddress.TryParse(host, out addr))
			{
				var entry = Dns.GetHostEntry(host);
				foreach(var _addr in entry.AddressList)
				{
					if(IPAddress.Parse(_addr.ToStringInvariant()).AddressFamily == AddressFamily.InterNetwork)
					{
						addr = _addr;
						break;
					}
				}
			}

			var endPoint = new IPEndPoint(addr, port);

			var socket = new Socket(addr.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			socket.Bind(endPoint);
			socket.Listen(backLog);
			listenSocket = socket;

			socket.BeginAccept(new AsyncCallback(AcceptCallback), socket);
		}

		/// <summary>
		/// Re-arms the accept before completing this one so the listener keeps accepting; an
		/// ObjectDisposedException there means Dispose closed the listener. Each client gets its
		/// own ASyncSocket, passed to OnReceiveConnection before its receive loop starts.
		/// </summary>
		public void AcceptCallback(IAsyncResult ar)
		{
			Socket socket = (Socket)ar.AsyncState;
			try
			{
				socket.BeginAccept(new AsyncCallback(AcceptCallback), socket);
			}
			catch(ObjectDisposedException)
			{
				return;
			}
			Socket client = null;

			try
			{
				client = socket.EndAccept(ar);
			}
			catch
			{
				return;
			}

			var newConnection = new ASyncSocket(client);

			if(OnReceiveConnection != null)
				OnReceiveConnection(this, newConnection);

			newConnection.Receive();
		}

		#region IDisposable implementation

		/// <summary>
		/// Closes the listener, if any, then runs the normal disconnect path.
		/// </summary>
		public void Dispose()
		{
			if(listenSocket != null)
			{
				try
				{
					listenSocket.Close();
				}
				catch{}
				listenSocket = null;
			}
			Disconnected(null);
		}
		#endregion

		#region Properties

		public Socket Socket{ get{ return socket; } set{ socket = value; } }

		/// <summary>
		/// Applies at once to the current socket and is kept for sockets that ConnectTo creates
		/// later.
		/// </summary>
		public bool NoDelay { get{ return noDelay; } set{ noDelay = value; if(socket != null) socket.NoDelay = noDelay; } }
		public Endian Endian{ get{ return endian; } set{ endian = value; } }

		public bool Connected{ get{ return (socket != null)?socket.Connected:false; } }

		/// <summary>
		/// True only after FinishDisconnect, once the closed Socket has been collected.
		/// </summary>
		public bool IsGarbageCollected { get { return socket == null && gcRef != null && !gcRef.IsAlive; } }

		public bool IsDisposed { get { return isDisposed; } }

		public bool Sending { get { return sending; } }

		public bool Receiving { get { return receiving; } }

		public bool HandlersEmpty { get { return OnConnect == null && OnDisconnect == null && OnReceiveConnection == null && OnReceiveMessage == null; } }

		public bool SignMessages { get { return signMessages; } set { signMessages = value; } }
		public byte[] Key
		{
			get { return key; }
			set
			{
				// A null or 16-byte key is stored as given; any other length is replaced by its
				// 16-byte MD5 digest, so key never has another size.
				if(value == null || value.Length == 16)
				{
					key = value;
					return;
				}

				var hasher = System.Security.Cryptography.MD5.Create();
				key = hasher.ComputeHash(value, 0, value.Length);
			}
		}
		#endregion
	}
}
