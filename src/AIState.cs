/*
 * Base for FSM states that need no stored data: Begin, Update and End cast the agent to T and
 * forward it to the matching hook, and Prepare runs OnPrepare once.
 */
using UnityEngine;
using System;

public abstract class AIState<T> : IAIState where T : AIController {

  private bool _isPrepared = false;

  //===========================================================================

  public bool isPrepared {
    get {
      return _isPrepared;
    }
  }
  
  //===========================================================================

  public void Prepare() {
    // A second Prepare throws ArgumentException naming the state type; isPrepared becomes true
    // only after OnPrepare returns, so an OnPrepare that throws leaves it false.
    if (_isPrepared) {
      throw new ArgumentException(
              string.Format("AIState[{0}] is already prepared!", GetType().Name)
            );
    }

    OnPrepare();
    _isPrepared = true;
  }
  
  //===========================================================================
  
  public void Begin(IAIObject obj) {
    OnBegin(obj as T);
  }
  
  //===========================================================================
  
  public void Update(IAIObject obj) {
    OnUpdate(obj as T);
  }
  
  //===========================================================================
  
  public void End(IAIObject obj) {
    OnEnd(obj as T);
  }

  //===========================================================================
  
  protected abstract void OnBegin(T controller);
  protected abstract void OnUpdate(T controller);
  protected abstract void OnEnd(T controller);
  protected virtual void OnPrepare() { }
}
