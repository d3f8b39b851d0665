/*
 * Base form for Windows CE that can receive text messages from other code through a point-to-point
 * message queue named after a random per-form ID. On load, a form created with reading true
 * registers its ID and starts a background thread that blocks on the queue and runs
 * OnRetrieveMessage on the UI thread through Invoke. A single static send queue points at one
 * active form's queue: SendMessage writes to it, and Dispose stops the reader with a "terminate"
 * message, then points the queue at the last opened form. Child controls go into an inner panel,
 * and on Windows Mobile its height is adjusted to the soft input panel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;

namespace Base.MessagingCE
{
  public abstract class MessagingCEForm:Form
  {
    /// <summary>
    /// Filled in OnLoad order, so the last entry is the most recently loaded form that has not yet
    /// been disposed.
    /// </summary>
    private static List<MessagingCEForm> _OpenedForms = new List<MessagingCEForm>();
    private static List<Thread> _ThreadList = new List<Thread>();
    /// <summary>
    /// IDs of forms whose reader is running; _CreateSendQueue opens a send queue only for an ID in
    /// this list.
    /// </summary>
    private static List<string> _ActiveQueueIDs = new List<string>();
    /// <summary>
    /// Shared by all forms, and pointed at one queue at a time; the previous queue is closed before
    /// a new one is opened.
    /// </summary>
    private static P2PMessageQueue _SendQueue;
    public static List<MessagingCEForm> OpenedForms { get { return _OpenedForms; } }
    public static MessagingCEForm LastOpenedForm { get { return OpenedForms.Count > 0 ? OpenedForms[OpenedForms.Count - 1] : null; } }

    private P2PMessageQueue _MessageQueue = null;
    private string _FormID = String.Empty;
    protected bool ActiveReading = false;

    private PlatformID _Platform;
    private Thread _ThRead;
    private Panel _ControlPanel;
    public abstract void OnRetrieveMessage(string message);

    /// <summary>
    /// Body of the reader thread. It ends on an invalid handle, on the "terminate" message, or when
    /// an abort or disposal exception is caught.
    /// </summary>
    private void _ThreadBlockedOnRead()
    {
      try
      {
        // Opened with true here, while every send queue is opened with false, so this is the
        // reading end of the queue named by _FormID.
        _MessageQueue = new P2PMessageQueue(true, _FormID);

        Message m = new Message();
        while (true)
        {          
          // ReadWriteResult (OK) - No error occurred while attemtping read and write operation
          //  InvalidHandle - The handle is no valid
          ReadWriteResult r = _MessageQueue.Receive(m);
          using (Base.Trace.TraceScope scope = Others.Trace.CreateScope(0, "_MessageQueue.Receive", this,
            "ReadWriteResult: {0}", r.ToString()))
            scope.SetEndInfo("MessageString: {0}", m.MessageBytes != null ? m.MessageString : null);
          
          if (r == ReadWriteResult.InvalidHandle)
          {
            return;
          }
          else if (r == ReadWriteResult.OK) 
          {
            string mess = m.MessageString;
            if (!String.IsNullOrEmpty(mess))
            {
              if (mess == "terminate") return;
              // Invoke waits until the UI thread has run OnRetrieveMessage, so messages are
              // handled one at a time and in order.
              this.Invoke(new MessageHandler(OnRetrieveMessage), m.MessageString);
            }
          }
        }
      }
      catch (ThreadAbortException) { /* Nevadi, ukoncuji tady thread */ }
      catch (ObjectDisposedException) { /* Nevadi, nejspis dochazi k zavreni okna a po upozorneni na zavreni aplikace se uz nemuze cist fronta */ }
      finally
      {
        if (_MessageQueue != null)
        {
          _MessageQueue.Close();
          _MessageQueue = null;
        }
        // Removing the ID stops _CreateSendQueue from opening a send queue to this closed reader.
        if (_ActiveQueueIDs.Contains(_FormID))
        {
          _ActiveQueueIDs.Remove(_FormID);
          _ActiveQueueIDs.TrimExcess();
        }
      }
    }

    /// <summary>
    /// Zabije dany thread
    /// </summary>
    private void _KillThread()
    {
      // If the reader has an open queue, it is asked to stop through its own queue and given time
      // to drain. Only when there is no queue is the thread aborted.
      if (_ThRead!=null)
      {
        if (_MessageQueue != null )
        {
          // The shared send queue is pointed at this form's queue first and is left there; Dispose
          // points it elsewhere afterwards.
          if (_SendQueue == null || _SendQueue.QueueName != _MessageQueue.QueueName)
          {
            _CloseSendQueue();
            _SendQueue = new P2PMessageQueue(false, _MessageQueue.QueueName);   // 100 = 0.1 s            
          }
          _SendQueue.Send(new Message("terminate"), 100);
          _ThRead.Join(4000);                                                   // delsi cekani = benevolentnejsi ukonceni - Reader ma cas vyprazdnit frontu - pro ZPO zalezi na poradi ukonceni v tomto okamziku => musi se dockat
        }
        else
        {
          _ThRead.Abort();
        }
        // Removes the thread so KillThreadsWithAbort no longer reaches it.
        if (_ThreadList.Contains(_ThRead)) { _ThreadList.Remove(_ThRead); _ThreadList.TrimExcess(); }
        _ThRead = null;
      }
    }

    public static bool FullScreenMode
    {
      get { return _FullScreen; }
      set { _FullScreen = value; }
    }

    public static bool ShowIconKeyboard
    {
      get { return _ShowIconKeyboard; }
      set { _ShowIconKeyboard = value; }
    }

    public static bool ShowIconWLAN
    {
      get { return _ShowIconWLAN; }
      set { _ShowIconWLAN = value; }
    }

    public static bool ShowIconBattery
    {
      get { return _ShowIconBattery; }
      set { _ShowIconBattery = value; }
    }

    public MessagingCEForm(bool reading):this(reading, true) // default resizable panel
    {
    }

    private int _OriginalPanelHeight = 0;
    /// <summary>
    /// sizableSIP asks for a top-docked panel whose height can shrink; the other constructor passes
    /// true.
    /// </summary>
    public MessagingCEForm(bool reading, bool sizableSIP)
    {
      ActiveReading = reading;
      _Platform = Environment.OSVersion.Platform;
      // The ID is a random non-negative integer written as text, and it is used as the queue name.
      Random r = new Random((int)DateTime.Now.Ticks);
      _FormID = r.Next(Int32.MaxValue).ToString();

      this._ControlPanel = new Panel();
      // Only a top-docked panel can take the height set by ResizeFormAccordingInputPanel;
      // otherwise the panel fills the form.
      if (sizableSIP && _Platform == PlatformID.WinCE && ExternalFunctions.IsWinMobile)
      {
        this._ControlPanel.Dock = DockStyle.Top;
        this._ControlPanel.AutoScroll = true;
      }
      else
        this._ControlPanel.Dock = DockStyle.Fill;
      // base.Controls is needed here because Controls is hidden below and returns the panel's
      // collection.
      base.Controls.Add(_ControlPanel);
    }

    protected override void OnLoad(EventArgs e)
    {
      _OpenedForms.Add(this);

      if (_Platform == PlatformID.WinCE)
      {
        if (ActiveReading)
        {
          // The ID must be in the list before _CreateSendQueue runs, or the call closes the send
          // queue instead of opening it.
          _ActiveQueueIDs.Add(_FormID);
          _CreateSendQueue(this._FormID);
          _ThRead = new Thread(_ThreadBlockedOnRead);
          // A background thread does not keep the process alive if the form is never disposed.
          _ThRead.IsBackground = true;
          _ThRead.Start();
          _ThreadList.Add(_ThRead);
        }

        // The form height is used as the panel height to restore once the input panel closes.
        _OriginalPanelHeight = this.Height;
        ResizeFormAccordingInputPanel();
      }
      
      base.OnLoad(e);
    }

    protected override void Dispose(bool disposing)
    {
      // Loops so that every entry of this form is removed, even if it was added more than once.
      while (_OpenedForms.Contains(this))
      {
        _OpenedForms.Remove(this);
      };
      _OpenedForms.TrimExcess();

      _KillThread();
      // With null, the send queue is pointed at the last form still open, or closed if that form
      // has no active reader.
      _CreateSendQueue(null); // zavre queue
      
      base.Dispose(disposing);
    }

    protected override void OnResize(EventArgs e)
    {
      if (_Platform == PlatformID.WinCE)
      {
        // Each resize updates the restore height before the panel is fitted to the input panel
        // again.
        _OriginalPanelHeight = this.Height;
        ResizeFormAccordingInputPanel();
      }
      
      base.OnResize(e);
    }

    #region Posilani zprav

    /// <summary>
    /// Sends through the current send queue without retargeting it and with a zero timeout; if no
    /// queue is open, the message is dropped.
    /// </summary>
    public static void SendMessage(string message)
    {
      SendMessage(new Message(message), 0, String.Empty);
    }

    /// <summary>
    /// A non-empty id points the shared queue at that form first; an id that is not active closes
    /// the queue, and the send is then skipped.
    /// </summary>
    public static void SendMessage(Message msg, int timeoutMillis, string id)
    {
      if (!String.IsNullOrEmpty(id)) _CreateSendQueue(id);
      if (_SendQueue != null) _SendQueue.Send(msg, timeoutMillis);
    }

    /// <summary>
    /// skonci vsechna vlakna, ale nezodpovednostne - klidne za behu
    /// </summary>
    public static void KillThreadsWithAbort()
    {
      // Aborts every thread in the list without waiting for it to end, and leaves the list as it
      // is.
      foreach (Thread th in _ThreadList)
      {
        try
        {
          th.Abort();
        }
        catch (ObjectDisposedException) { /* nevazne */ }
        catch (ThreadAbortException) { /* nevazne */ }
      }
    }

    /// <summary>
    /// Does nothing outside Windows CE. Any exception closes the send queue, so callers always find
    /// it either valid or null.
    /// </summary>
    private static void _CreateSendQueue(string queueID)
    {
      
      if (Environment.OSVersion.Platform == PlatformID.WinCE)
      {
        try
        {
          // A missing ID means the most recently loaded form that is still open.
          if (String.IsNullOrEmpty(queueID) && _OpenedForms.Count > 0) queueID = _OpenedForms[_OpenedForms.Count - 1]._FormID;
          if (!String.IsNullOrEmpty(queueID) && _ActiveQueueIDs.Contains(queueID))
          {
            if (_SendQueue == null || _SendQueue.QueueName != queueID)
            {
              _CloseSendQueue();
              _SendQueue = new P2PMessageQueue(false, queueID);
            }
          }
          else _CloseSendQueue();
        }
        catch // Tato Exception sice nema dopad, nicmene Message Queue je zde docasna a slouzi k akci, ktera pouze informativne pracuje s otevrenym oknem
        {       // Pokud tato queue selze, pak se ani nic nestane, v budoucnu je treba pro operace, ktere necitaji z fronty, pouzit Add, ktera se o chybnou 
                // cast queue postara
          _CloseSendQueue();                
        }
      }
    }

    private static void _CloseSendQueue()
    {
      if (_SendQueue != null)
      {
        _SendQueue.Close();
        _SendQueue = null;
      }
    }
    #endregion

    #region SIP support on PDA
    
    private static bool _FullScreen = false;
    private static bool _ShowIconKeyboard = true;
    private static bool _ShowIconWLAN = false;
    private static bool _ShowIconBattery = false;
    private static ExternalFunctions.SIPINFO _SIPinfo = new ExternalFunctions.SIPINFO();

    private delegate void MessageHandler(string message);

    /// <summary>
    /// Hides Form.Controls, so controls that callers or derived forms add are placed in the inner
    /// panel and follow its height.
    /// </summary>
    public new Control.ControlCollection Controls { get { return _ControlPanel.Controls; } }

    /// <summary>
    /// Has an effect only on Windows Mobile: with the input panel on, the panel ends at the input
    /// panel's top in full-screen mode, or takes the visible desktop height otherwise; with it off,
    /// it returns to the stored height.
    /// </summary>
    public void ResizeFormAccordingInputPanel()
    {
      if (this._ControlPanel != null) // musi existovat panel
      {
        if (ExternalFunctions.IsWinMobile)  // na stolnim PC tohle nema smysl
        {
          // SipGetInfo needs cbSize set to the structure size before the call.
          _SIPinfo.cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(ExternalFunctions.SIPINFO));
          ExternalFunctions.Coredll.SipGetInfo(ref _SIPinfo);
          if ((_SIPinfo.fdwFlags & ExternalFunctions.SIPFlags.SIPF_ON) != 0)
            this._ControlPanel.Height = _FullScreen ? _SIPinfo.rcSipRect.Top : _SIPinfo.rcVisibleDesktop.Bottom - _SIPinfo.rcVisibleDesktop.Top;
          else
            this._ControlPanel.Height = _OriginalPanelHeight;
        }
      }
    }

    #endregion

    protected override void OnKeyDown(KeyEventArgs e)
    {
      // The static handler runs before the form's own KeyDown handlers.
      if (StaticKeyDown != null) StaticKeyDown(this, e);
      base.OnKeyDown(e);
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
      if (StaticKeyUp != null) StaticKeyUp(this, e);
      base.OnKeyUp(e);
    }

    /// <summary>
    /// Static delegates, so one set of subscribers receives the key events of every
    /// MessagingCEForm.
    /// </summary>
    public static KeyEventHandler StaticKeyUp;
    public static KeyEventHandler StaticKeyDown;
  }
}
