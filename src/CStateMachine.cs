/*
 * Generic state machine run by coroutines. Init starts one loop that executes the current state
 * and one that executes the global state every frame. States change through ChangeState, which
 * exits the old state, restarts the elapsed timer and enters the new one. Messages go to the
 * current state first, then the global one.
 */
using UnityEngine;
using System.Collections;

public class CState<T>{
	/// <summary>
	/// An interval of 0 or less runs Execute every frame; OnMessage returning false passes the
	/// message on to the global state.
	/// </summary>
	public virtual float GetInterval(T entity_type){
		return 0.0f;
	}
	
	public virtual void Enter(T entity_type){
	
	}
	
	public virtual void Execute(T entity_type){
	
	}
	
	public virtual void Exit(T entity_type){
	
	}
	
	public virtual bool OnMessage(T entity_type, CTelegram telegram){
		return false;
	}
}

public class CStateMachine<T>:MonoBehaviour{
	private T _owner;

	private float _stateStartTime = 0.0f;
	
	public CState<T> CurrentState{ get; set; }
	public CState<T> PreviousState{ get; set; }
	public CState<T> GlobalState{ get; set; }
	
	public float StateElapsed{
		get{ return Time.time - _stateStartTime; }
	}

	/// <summary>
	/// Each call starts another state loop and global loop, so call it once per machine.
	/// </summary>
	public void Init(T owner){
		_owner = owner;
		_stateStartTime = Time.time;

		StartCoroutine(jobState());
		StartCoroutine(jobGlobal());
	}

	private IEnumerator jobGlobal(){
		while(true){
			if(GlobalState != null){
				GlobalState.Execute(_owner);
			}
			yield return null;
		}
	}

	private IEnumerator jobState(){
		while(true){
			if(CurrentState != null){
				CurrentState.Execute(_owner);
				// Read after Execute, so a state changed inside Execute sets the wait; a positive
				// value waits that many seconds.
				float fInterval = CurrentState.GetInterval(_owner);
				if(fInterval > 0.0f){
					yield return new WaitForSeconds(fInterval);
				}else{
					yield return null;
				}
			}else{
				yield return null;
			}
		}
	}

	public bool HandleMessage(CTelegram msg){
		if(CurrentState != null && CurrentState.OnMessage(_owner, msg)){
			return true;
		}
		
		if(GlobalState != null && GlobalState.OnMessage(_owner, msg)){
			return true;
		}
		
		return false;
	}

	public void ChangeState(CState<T> newState){
		// Setting the current state again does nothing, not even restarting the timer. Null is
		// allowed and just exits the current state.
		if(newState == CurrentState){
			return;
		}
		
		PreviousState = CurrentState;
		
		if(CurrentState != null){
			CurrentState.Exit(_owner);
		}
		
		CurrentState = newState;
		
		_stateStartTime = Time.time;
		
		if(CurrentState != null){
			CurrentState.Enter (_owner);
		}
	}	
	
	public void RevertToPreviousState(){
		// PreviousState is the state just left, so two calls in a row swap back and forth.
		ChangeState(PreviousState);
	}
	
	public bool IsInState(CState<T> st){
		if(CurrentState == st){
			return true;
		}
		
		return false;
	}
}
