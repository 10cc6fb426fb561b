/*
 * Base for FSM states that run with per-agent data. Begin looks up the agent's data stored under
 * this state's runtime type through AISystem, hands it to the controller with SetData, then calls
 * OnBegin. Update and End read the data back from controller.data and pass it typed to their
 * hooks. Prepare only forwards to OnPrepare, with no guard against repeat calls.
 */
using UnityEngine;

public abstract class AIDataState<T, D> : IAIState
  where T : AIController 
  where D : IAIData {

  public void Prepare() {
    OnPrepare();
  }
  
  //===========================================================================

  public void Begin(IAIObject obj) {
    var controller = obj as T;
    D data = (D)AISystem.Instance.GetData(this.GetType(), controller);
    controller.SetData(data);
    OnBegin(controller, data);
  }

  //===========================================================================
  
  public void Update(IAIObject obj) {
    var controller = obj as T;
    OnUpdate(controller, (D)controller.data);
  }

  //===========================================================================
  
  public void End(IAIObject obj) {
    var controller = obj as T;
    OnEnd(controller, (D)controller.data);
  }
  
  //===========================================================================
  
  protected abstract void OnBegin(T controller, D data);
  protected abstract void OnUpdate(T controller, D data);
  protected abstract void OnEnd(T controller, D data);

  //===========================================================================

  protected virtual void OnPrepare() { }
}
