/*
 * Buffers analytics events and errors in a static queue shared by every instance and reports at
 * most one record per SendingTimer seconds through AppMetrica, but only after the AppMetrica
 * activation callback has fired. The static Event and Error methods can be called at any time,
 * including before activation. Each one takes a record from the recycled pool or creates one,
 * fills it and appends it to the queue. Update ticks the countdown every frame, and SendingQueue
 * reports the head of the queue and then returns that record to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AppMetricaStratum {
    public class am_Stratum : MonoBehaviour
   {
       /// <summary>
       /// Records waiting to be reported, oldest first; being static, producers need no instance
       /// reference.
       /// </summary>
       private static List<EventClass> Queue = new List<EventClass>();
       /// <summary>
       /// Pool of already reported records; Event and Error reuse its first entry instead of
       /// allocating a new one.
       /// </summary>
       private static List<EventClass> SendedClasses = new List<EventClass>();
       public enum Types { Event, Error }

       public class EventClass
       {
           public string Label;
           public Types Type;
           public Dictionary<string, object> EventDic = new Dictionary<string, object>();
       }
       private bool Activated = false;

       //Sending Map
       public float SendingTimer = 1f;
       /// <summary>
       /// Countdown in seconds; it keeps falling below zero while not activated, so the first send
       /// after activation happens on the next frame.
       /// </summary>
       private float _SendingTimer = 0f;

       private void Awake()
       {
           _SendingTimer = SendingTimer;
           AppMetrica.Instance.OnActivation += MetricaActivated;
       }

       public static void Event(string l1, string l2 = "event", string l3 = "event")
       {
           if (l2 == string.Empty)
               l2 = "event";
           if (l3 == string.Empty)
               l3 = "event";

           EventClass SendClass = null;
           if (SendedClasses.Count == 0)
               SendClass = new EventClass();
           else
           {
               SendClass = SendedClasses[0];
               SendedClasses.RemoveAt(0);
               // Clearing the dictionary is required because Dictionary.Add throws when a key from
               // the previous use is still present.
               SendClass.Label = string.Empty;
               SendClass.EventDic.Clear();
           }

           SendClass.Label = l1;
           SendClass.Type = Types.Event;
           SendClass.EventDic.Add(l2, l3);

           Queue.Add(SendClass);
       }
       public static void Error(string condition, string error)
       {
           if (condition == string.Empty)
               condition = "Unknown custom error";
           if (error == string.Empty)
               error = "No Info";

           // An error is dropped only if an identical condition and message is still waiting in
           // the queue; records already sent are not checked, so the same error can be reported
           // again once it has left the queue.
           bool allow = true;
           for (int i = 0; i < Queue.Count; i++)
           {
               if (Queue[i].Type != Types.Error)
                   continue;

               if (Queue[i].Label == condition && (string)Queue[i].EventDic["error"] == error)
               {
                   allow = false;
                   break;
               }
           }
           if (!allow)
               return;

            EventClass SendClass = null;
           if (SendedClasses.Count == 0)
               SendClass = new EventClass();
           else
           {
               SendClass = SendedClasses[0];
               SendedClasses.RemoveAt(0);
               SendClass.Label = string.Empty;
               SendClass.EventDic.Clear();
           }

           SendClass.Label = condition;
           SendClass.Type = Types.Error;
           SendClass.EventDic.Add("error", error);

           Queue.Add(SendClass);
       }

       public void Update()
       {
           SendingQueue();
           // With SendingTimer 1 at 60 frames per second, a record goes out roughly every 60th
           // frame.
           _SendingTimer -= Time.deltaTime;
       }

       private void SendingQueue()
       {
           if (AppMetrica.Instance == null)
               return;
           if (!Activated)
               return;
           if (_SendingTimer > 0)
               return;

           // The timer resets even when the queue is empty, so a record queued just afterwards
           // waits up to one full interval.
           _SendingTimer = SendingTimer;
           if (Queue.Count == 0)
               return;

           EventClass SendClass = Queue[0];
           Queue.RemoveAt(0);

           string Label = SendClass.Label;
           // Records with an empty label are not reported but are still recycled below.
           if (Label.Length > 0)
           {
               if (SendClass.Type == Types.Event)
                   AppMetrica.Instance.ReportEvent(Label, SendClass.EventDic);
               else if (SendClass.Type == Types.Error)
                   AppMetrica.Instance.ReportError(Label, (string)SendClass.EventDic["error"]);
           }

           SendedClasses.Add(SendClass);
       }

       public void MetricaActivated(YandexAppMetricaConfig config)
       {
           Activated = true;
       }
   }
}
