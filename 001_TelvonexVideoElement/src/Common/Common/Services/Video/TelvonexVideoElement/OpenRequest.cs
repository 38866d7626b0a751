  /*
   * Holds the source, completion callback and user state of one open request as plain settable
   * values, with no checks on any of them.
   */
  namespace LantaRia
  {
    using System;

    internal class OpenRequest
    {
      private string source;
      private AsyncCallback callback;
      private object userState;

      public string Source
      {
        get
        {
          return this.source;
        }
        set
        {
          this.source = value;
        }
      }

      public AsyncCallback Callback
      {
        get
        {
          return this.callback;
        }
        set
        {
          this.callback = value;
        }
      }

      public object UserState
      {
        get
        {
          return this.userState;
        }
        set
        {
          this.userState = value;
        }
      }

      /// <summary>
      /// Copies the three values as given; null is accepted for each.
      /// </summary>
      public OpenRequest(string source, AsyncCallback callback, object userState)
      {
        this.source = source;
        this.callback = callback;
        this.userState = userState;
      }
    }
  }
