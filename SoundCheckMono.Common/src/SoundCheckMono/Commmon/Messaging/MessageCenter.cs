namespace SoundCheckMono.Commmon.Messaging
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Lightweight pub/sub system that can be used to pass messages between loosely coupled
	/// objects in an application. Clients can either subscribe to or unsubscribe from a specific
	/// message to receive notifications when the message is sent, all through the use of a single
	/// message handler delegate.<br />
	/// <br />
	/// Message ID values are specified as a generic type to allow strongly typed enumerations
	/// to easily serve as message id carriers.
	/// </summary>
	public class MessageCenter<ID_TYPE> 
	{
		/// <summary>
		/// Handler function that can receive messages from the <see cref="MessageCenter"/>. 
		/// </summary>
		/// <remarks>
		/// The message param contains the ID of the message, while the sender contains a reference
		/// to the object that initially sent the message.
		/// </remarks>
		public delegate void MessageHandler(ID_TYPE message, object sender, object args );

		/// <summary>
		/// Singleton instance of the message center.
		/// </summary>
		private static MessageCenter<ID_TYPE> singleton = null;
		/// <summary>
		/// Internal dictionary holding the function(s) associated with a message ID.
		/// </summary>
		private Dictionary<ID_TYPE, MessageHandler> events = null;  

		/// <summary>
		/// Initializes the message center singleton.
		/// </summary>
		private MessageCenter() 
		{
			this.events = new Dictionary<ID_TYPE, MessageHandler>();
		}


		/// <summary>
		/// Global access to the message center singleton. 
		/// </summary>
		public static MessageCenter<ID_TYPE> Instance
		{
			get 
			{
				// The lazy creation has no lock, so two threads reaching it first can each create
				// and use separate instances.
				if ( singleton == null) singleton = new MessageCenter<ID_TYPE>();
				return singleton;
			}
		}

		/// <summary>
		/// Subscribes a client to a message. When the message (with a specified ID value) is
		/// sent, the client's <see cref="MessageHandler"/> function will be invoked. Conversely, if
		/// the message is never sent, nothing will happen.
		/// </summary>
		public void SubscribeToMessage(ID_TYPE messageID, MessageHandler handler )
		{
			// No need to check arguments for null - Dictionary will throw an ArgumentNullException

			if ( this.events.ContainsKey(messageID) ) this.events[messageID] += handler;
			else this.events[messageID] = handler;
		}

		/// <summary>
		/// Unsubscribes a client from receiving notifications about a message. Message ID and
		/// <see cref="MessageHandler"/> function are the same as specified through the call to
		/// <see cref="SubscribeToMessage"/>.
		/// <remarks>
		/// Clients should definitely utilize this function for clean up before being released from
		/// memory. Otherwise functions may be invoked on the deleted object, causing illegal memory
		/// references (SEGV) on some platforms. 
		/// </remarks>
		/// </summary>
		public void UnsubscribeFromMessage(ID_TYPE messageID, MessageHandler handler )
		{
			// No need to check arguments for null - Dictionary will throw an ArgumentNullException

			if(this.events.ContainsKey(messageID)) 
			{
				// Removing a handler that was never added leaves the delegate unchanged.
				this.events[messageID] -= handler;
				// The key is dropped once its last handler is gone, so SendMessage treats it as
				// having no subscribers.
				if(this.events[messageID] == null) this.events.Remove(messageID);
			}
		}

		/// <summary>
		/// Sends a message of a given ID value. This message will notify any registered clients
		/// interested in this message that the message was sent.  
		/// </summary>
		public void SendMessage(ID_TYPE messageID, object sender, object args )
		{
			// Handlers run synchronously on the sender's thread, in subscription order. An
			// exception from one handler stops the rest from running.
			if(this.events.ContainsKey(messageID)) this.events[messageID](messageID, sender, args);
		}
	}
}
