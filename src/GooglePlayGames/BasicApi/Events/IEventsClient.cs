using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{

    /// <summary>
    /// Visibility for a given event (really, counter).
    /// </summary>
    public enum EventVisibility
    {
        /// <summary>
        /// Hidden is set to 1, so Revealed is 2 and zero, the default, is neither visibility.
        /// </summary>
        Hidden = 1,
        /// <summary>
        /// Takes its value implicitly as Hidden plus one; inserting a member between them shifts
        /// it.
        /// </summary>
        Revealed
    };

    /// <summary>
    /// Defines the interface to the Events service. This service enables an application
    /// which is synchronized with the cloud to broadcast events that the server can use
    /// to trigger Achievements or provide statistics to players.
    /// </summary>
    public interface IEventsClient
    {
        /// <summary>
        /// Increments the value of a specific event by a specified amount. This is an async method.
        /// </summary>
        /// <param name="eventId">The id of the event that should be incremented</param>
        /// <param name="stepsToIncrement">The number of steps to incrememnt the event</param>
        void IncrementEvent(string eventId, uint stepsToIncrement);

        /// <summary>
        /// Retrieves the metadata about all the events that the currently authenticated  
        /// player has access to. This is an async method.
        /// </summary>
        /// <param name="source">Specifies if the call should hit the server or resolve from 
        /// from a local cache</param>
        /// <param name="callback">Callback to receive the results of the asynchronous load</param>
        void FetchAllEvents(DataSource source, Action<ResponseStatus,List<IEvent>> callback);

        /// <summary>
        /// Retrieves the metadata about a specific event that the currently authenticated
        /// player has access to. This is an async method.
        /// </summary>
        /// <param name="source">Specifies if the call should hit the server or resolve from 
        /// from a local cache</param>
        /// <param name="eventId">The id of the event that you wish to fetch</param>
        /// <param name="callback">Callback to receive the results of the asynchronous load</param>
        void FetchEvent(DataSource source, String eventId, Action<ResponseStatus,IEvent> callback);
    }
}
