/*
 * Keeps a fixed-size table of states indexed by their own ids. ChangeState exits the active state,
 * moves the current id into the previous slot and enters the state stored at the new id. AddState
 * must register a state for an id before ChangeState targets it, because ChangeState calls
 * onEnterState on whatever the table holds at that index.
 */
using UnityEngine;

public class InstFSMManager
{
    /// <summary>
    /// stateCount sets the valid id range, 0 to stateCount - 1, for every later call.
    /// </summary>
    public InstFSMManager( int stateCount )
    {
        m_iStateArraySize = stateCount;
        m_States = new InstFiniteState[stateCount];
        m_currentState = null;
    }
	
	/// <summary>
	/// A later state with the same id replaces the earlier one. An out-of-range id is logged and
	/// ignored.
	/// </summary>
	public void AddState( InstFiniteState finiteState )
	{
		int stateId = finiteState.GetId();
		if( stateId < 0 || stateId >= m_iStateArraySize )
		{
			Debug.LogError("AddState Error: Invalid state ID");
			return;
		}
		m_States[ stateId ] = finiteState;
	}
	
	/// <summary>
	/// Asking for the id that is already current still runs onExitState and then onEnterState on
	/// the same object, and the previous id becomes equal to the current one.
	/// </summary>
	public void ChangeState(int stateId)
    {
		if( stateId < 0 || stateId >= m_iStateArraySize )
		{
			Debug.LogError("ChangeState Error: Invalid state ID");
			return;
		}

		m_iStateID_Next = stateId;
		if ( m_iStateID_Next != m_iStateID_Invalid )
        {
            if ( m_currentState != null )
            {
				m_currentState.onExitState();
            }

			m_iStateID_Prev = m_iStateID_Curr;
			m_iStateID_Curr = m_iStateID_Next;
        	m_currentState = m_States[ m_iStateID_Next ];
			m_currentState.onEnterState();
			m_iStateID_Next = m_iStateID_Invalid;
        }
    }

	public int GetCurrentStateId()
	{
		return m_iStateID_Curr;
	}

	public int GetPreviousStateId()
	{
		return m_iStateID_Prev;
	}

	public InstFiniteState GetCurrentState()
	{
		return GetState( m_iStateID_Curr );
	}

	public InstFiniteState GetState( int StateID )
	{		
		if( StateID < 0 || StateID >= m_iStateArraySize )
		{
			return null;
		}
		else
		{
			return m_States[StateID];
		}
	}

    /// <summary>
    /// -1 marks "no state": prev and curr hold it until the first ChangeState call.
    /// </summary>
    static int m_iStateID_Invalid = -1;

    int m_iStateID_Prev = m_iStateID_Invalid;
    int m_iStateID_Curr = m_iStateID_Invalid;
    int m_iStateID_Next = m_iStateID_Invalid;

    int m_iStateArraySize;

    InstFiniteState[] m_States;
    
    InstFiniteState m_currentState;
}
