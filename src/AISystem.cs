/*
 * Lazily created singleton holding named AIGraph registrations, an AIFSM that state registration
 * and SetState are forwarded to, and per-agent state data. The data sits in three levels: the
 * agent's runtime type, then the agent instance in a DataTable, then the state type. Store fills
 * it, and GetData reads it and returns null at any missing level; AIDataState.Begin calls GetData
 * with its own type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AISystem {
  
  /// <summary>
  /// Maps each agent instance to its data keyed by state type; Add throws on a second entry for the
  /// same agent and state.
  /// </summary>
  public class DataTable {
    private Dictionary<IAIObject, Dictionary<Type, IAIData>> _table = 
            new Dictionary<IAIObject, Dictionary<Type, IAIData>>();

    //========================================================================

    public Dictionary<Type, IAIData> this[IAIObject obj] {
      // Throws KeyNotFoundException for an agent with no entry, so callers check Contains first.
      get {
        return _table[obj];
      }
    }

    //========================================================================

    public void Add<T>(IAIObject obj, IAIData data) where T : IAIState {
      Type key = typeof(T);
      
      Dictionary<Type, IAIData> objEntry;

      if (!_table.TryGetValue(obj, out objEntry)) {
        objEntry = new Dictionary<Type, IAIData>();
        _table.Add(obj, objEntry);
      }

      if (objEntry.ContainsKey(key)) {
        throw new ArgumentException("The instance already has AIData associated for this state");
      }

      objEntry.Add(key, data);
    }

    //========================================================================

    public bool Contains(IAIObject obj) {
      return _table.ContainsKey(obj);
    }

    //========================================================================

    public bool Contains<T>(IAIObject obj) where T : IAIState {
      Type key = typeof(T);
      if (!_table.ContainsKey(obj)) {
        return false;
      }

      return _table[obj].ContainsKey(key);
    }
  }

  //===========================================================================

  private static AISystem g_instance;

  //===========================================================================

  private AIFSM _fsm;
  /// <summary>
  /// Graph names are unique: RegisterGraph keeps the first graph and returns false for a repeated
  /// name.
  /// </summary>
  private Dictionary<string, AIGraph> _graphs = new Dictionary<string, AIGraph>();
  /// <summary>
  /// The outer key is the agent's runtime type, because Store and GetData both use obj.GetType().
  /// </summary>
  private Dictionary<Type, DataTable> _dataTable = new Dictionary<Type, DataTable>();

  //===========================================================================

  private AISystem() {
    _fsm = new AIFSM();
  }

  //===========================================================================

  public static AISystem Instance {
    get {
      // Created on first access; the private constructor leaves this property as the only way to
      // get an instance.
      if (g_instance == null) {
        g_instance = new AISystem();
      }

      return g_instance;
    }
  }

  //===========================================================================

  public bool RegisterGraph(string name, AIGraph graph) {
    if (_graphs.ContainsKey(name)) {
      return false;
    }

    _graphs.Add(name, graph);
    return true;
  }

  //===========================================================================

  public void UnregisterGraph(string name) {
    // Removing an unknown name does nothing.
    _graphs.Remove(name);
  }

  //===========================================================================

  public void ResetSystem() {
    _graphs.Clear();
    _graphs = null;
    // The old FSM is disposed before a fresh one replaces it; _dataTable is left as it is, so
    // stored agent data stays.
    _fsm.Dispose();
    _fsm = null;

    _graphs = new Dictionary<string, AIGraph>();
    _fsm = new AIFSM();
  }

  //===========================================================================

  public bool IsRegistered(Type objectType) {
    return _fsm.IsRegistered(objectType);
  }

  //===========================================================================

  public bool RegisterState<T>(Type objectType) where T : IAIState {
    return _fsm.RegisterState<T>(objectType);
  }
  
  //===========================================================================

  public bool Store<T>(IAIObject aiObject, IAIData data) where T : IAIState {
    Type key = aiObject.GetType();

    DataTable table;
    if (!_dataTable.TryGetValue(key, out table)) {
      table = new DataTable();
      _dataTable.Add(key, table);
    }

    // A duplicate throws instead of returning false, so Store returns true whenever it returns.
    if (table.Contains<T>(aiObject)) {
      throw new ArgumentException("AI Object already has registered data of type!");
    }

    table.Add<T>(aiObject, data);
    return true;
  }

  //===========================================================================

  public IAIData GetData(Type state, IAIObject obj) {
    Type key = obj.GetType();

    // An agent whose type has no table, or that never stored data itself, has no data.
    if (!_dataTable.ContainsKey(key) || !_dataTable[key].Contains(obj)) {
      return null;
    }

    DataTable table = _dataTable[key];

    var entry = table[obj];
    // The state key must match exactly: data stored with Store<T> is found only by typeof(T), not
    // by a base or derived state type.
    if (!entry.ContainsKey(state)) {
      return null;
    }

    return entry[state];
  }

  //===========================================================================

  public void UnregisterState<T>(Type objectType) where T : IAIState {
    _fsm.UnregisterState<T>(objectType);
  }

  //===========================================================================

  public void SetState<T>(IAIObject obj) where T : IAIState {
    _fsm.SetState<T>(obj);
  }
}
