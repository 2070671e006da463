/*
 * Checks internet reachability from Update in two independent ways. Ping registers a callback and
 * starts one request; when the request finishes or times out, every registered callback gets the
 * same result and the list is emptied. Initialize starts a repeating loop: each finished request
 * sets IsConnected from the absence of an error and then waits before the next request, while a
 * timeout marks the connection as lost and retries at once. Nothing advances until Initialize has
 * been called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BelmeZa;

public class NetworkChecker : MonoSingleton<NetworkChecker>
{
    public Action<bool> OnPingValueChanged;

    // Config Vars
    public string PingIpUrl = "https://clients3.google.com/generate_204";
    public float PingTimeoutDuration = 5f;

    // Pinging
    bool _pingRequested = false;
    bool _pingInProgress = false;
    float _curWaitTimeLeft = 0f;
    WWW _WWWRequest;
    bool m_IsConnected = false;
    /// <summary>
    /// The setter raises OnPingValueChanged only when the value really changes, so two successful
    /// loop pings in a row notify listeners once.
    /// </summary>
    public bool IsConnected {
        get { return m_IsConnected; }
        set
        {
            if ( m_IsConnected != value )
            {
                m_IsConnected = value;
                RaiseOnPingValueChanged();
            }
        }
    }
    private void RaiseOnPingValueChanged()
    {
        if ( OnPingValueChanged != null )
        {
            OnPingValueChanged( m_IsConnected );
        }
    }
    /// <summary>
    /// Gates Update and is set only by Initialize, so a Ping request made earlier stays pending
    /// until then.
    /// </summary>
    bool m_IsInstantiated = false;
    readonly List<Action<bool>> mCallbackList = new List<Action<bool>>( 4 );

    protected override void Init()
    {

    }

    public void Initialize()
    {
        m_IsInstantiated = true;
        _pingLoopActive = true;
        // Requesting the loop here starts the first loop request on the next Update instead of
        // after a wait.
        _pingLoopRequested = true;
    }

    void Update()
    {
        if ( !m_IsInstantiated )
        {
            return;
        }
        // Ping Req Timeout handling
        if ( _pingRequested )
        {
            _pingRequested = false;
            _pingInProgress = true;
            _curWaitTimeLeft = PingTimeoutDuration;

            _WWWRequest = new WWW( PingIpUrl );
        }

        // Ping Timeout Checking
        if ( _pingInProgress )
        {
            _curWaitTimeLeft -= Time.deltaTime;

            // Completion is checked before the timeout, so a request that finishes on the frame
            // its time runs out still counts as answered.
            if ( _WWWRequest.isDone )
            {
                Pong( false );
            }
            else if ( _curWaitTimeLeft <= 0f )
            {
                Pong( true );
            }
        }

        // PingLoop handling
        if ( _pingLoopActive )
        {
            // This countdown runs every frame, but it is reset to TriggerNextPingWait when a loop
            // request completes, so only the time after completion matters.
            _nextPingWaitTime -= Time.deltaTime;
            if ( _pingLoopRequested )
            {
                _pingLoopRequested = false;
                _pingLoopInProgress = true;
                _curWaitTimeLeftLoop = PingTimeoutDuration;

                _WWWRequestLoop = new WWW( PingIpUrl );

                _waitingToTriggerNextPing = false;
            }
            else if ( _waitingToTriggerNextPing && _nextPingWaitTime <= 0f )
            {
                _pingLoopRequested = true;
            }

            // PingLoop Timeout Checking
            if ( _pingLoopInProgress )
            {
                _curWaitTimeLeftLoop -= Time.deltaTime;

                if ( _WWWRequestLoop.isDone )
                {
                    _pingLoopInProgress = false;

                    _pingLoop = true && String.IsNullOrEmpty( _WWWRequestLoop.error );

                    IsConnected = _pingLoop;
                    _waitingToTriggerNextPing = true;
                    _nextPingWaitTime = TriggerNextPingWait;
                }
                else if ( _curWaitTimeLeftLoop <= 0f )  // Timeout
                {
                    // On timeout the loop reports not connected and requests again on the next
                    // frame, without the usual wait.
                    _pingLoopRequested = true;
                    _pingLoopInProgress = false;

                    _pingLoop = false;

                    IsConnected = _pingLoop;
                    _waitingToTriggerNextPing = false;
                }
            }
        }
    }

    public void Ping( Action<bool> aCallback )
    {
        mCallbackList.AddUnique( aCallback );

        // If a request is already in flight, the callback joins it and receives that request's
        // result instead of starting a new request.
        if ( !_pingInProgress )
        {
            _pingRequested = true;
        }
    }

    void Pong( bool aTimedOut )
    {
        _pingInProgress = false;

        // The result is reachable only when there was no timeout and the request reported no
        // error.
        bool reachable = !aTimedOut && String.IsNullOrEmpty( _WWWRequest.error );

        _WWWRequest.Dispose();
        _WWWRequest = null;

        for ( int i = 0; i < mCallbackList.Count; ++i )
        {
            mCallbackList[i]( reachable );
        }

        mCallbackList.Clear();
    }



    // You can create your own ping loop listener also
    private bool _pingLoopRequested = false;
    private bool _pingLoopInProgress = false;
    private bool _pingLoop = false;
    private bool _pingLoopActive = false;
    WWW _WWWRequestLoop;
    float _curWaitTimeLeftLoop = 0f;
    float _nextPingWaitTime = 0f;
    bool _waitingToTriggerNextPing = false;
    private float TriggerNextPingWait = 2f;
    /// <summary>
    /// Raising right away sends the current state to every attached listener, not only to the new
    /// one.
    /// </summary>
    public void AttachPingLoopListener( Action<bool> aCallback )
    {
        OnPingValueChanged += aCallback;
        RaiseOnPingValueChanged();  // this will force reminding anyone who tried to attach whenever he attaches.
    }

    public void DetachPingLoopListener( Action<bool> aCallback )
    {
        OnPingValueChanged -= aCallback;
    }

    /// <summary>
    /// Returns the last loop result, which stays false until the first loop request completes.
    /// </summary>
    public bool PingLoopIsOk()
    {
        return _pingLoop;
    }
}
