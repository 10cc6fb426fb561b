/*
 * Keeps one shared instance of each state type for each object type. Registering creates and
 * prepares the states, and SetState finds a state by the object's runtime type and hands that
 * instance to the object.
 */
using System;
using System.Collections.Generic;

public sealed class AIFSM {
	public class StateRegistry {
		private Dictionary<Type, IAIState> _states = new Dictionary<Type, IAIState>();


		public IAIState this[Type type] {
			get {
				return _states[type];
			}
		}


		/// <summary>
		/// Adding a type that is already present does nothing, so Prepare runs only once per state
		/// in a registry.
		/// </summary>
		public void Add<T>() where T : IAIState {
			Type type = typeof(T);

			if (_states.ContainsKey(type)) {
				return;
			}

			IAIState state = type.Assembly.CreateInstance(type.FullName) as IAIState;

			state.Prepare();

			_states.Add(type, state);
		}

		public bool Remove<T>() where T : IAIState {
			return _states.Remove(typeof(T));
		}
	}


	private Dictionary<Type, StateRegistry> _registered = new Dictionary<Type, StateRegistry>();


	/// <summary>
	/// After Dispose the dictionary is null, so any further call on this instance throws.
	/// </summary>
	public void Dispose() {
		_registered.Clear();
		_registered = null;
	}


	public bool IsRegistered(Type objectType) {
		return _registered.ContainsKey(objectType);
	}

	public bool RegisterState<T>(Type objectType) where T : IAIState {
		StateRegistry states;

		if (!_registered.TryGetValue(objectType, out states)) {
			states = new StateRegistry();
			_registered.Add(objectType, states);
		}

		states.Add<T>();

		return true;
	}

	public void UnregisterState<T>(Type objectType) where T : IAIState {
		if (!_registered.ContainsKey(objectType)) {
			return;
		}

		StateRegistry states = _registered[objectType];

		states.Remove<T>();
	}

	/// <summary>
	/// The lookup uses the exact runtime type of gameObj, so states registered under a base type
	/// are not found. A state type that was never registered throws from the registry indexer.
	/// </summary>
	public void SetState<T>(IAIObject gameObj) where T : IAIState {
		Type type = gameObj.GetType();

		if (!_registered.ContainsKey(type)) {
			throw new ArgumentException("The game object does not have registered states!");
		}

		Type stateType = typeof(T);
		StateRegistry stateRegistry = _registered[type];
		IAIState state = stateRegistry[stateType];

		gameObj.SetState(state);
	}
}
