/// <summary>
/// Base for machine states, holding an id and its owning InstFSMManager; subclasses override the
/// empty enter, exit and end hooks.
/// </summary>
public class InstFiniteState
{
	protected InstFSMManager	m_FSM;
	protected int		m_iId			= -1;
	
	public InstFiniteState( int id, InstFSMManager FSM )
	{
		m_iId 	= id;
		m_FSM 	= FSM;
	}
	
	public virtual void onEnterState()
	{
	}
	
	public virtual void onExitState()
	{
	}
	
	public virtual void EndState()
	{
	}
	
	public int GetId()
	{ 
		return m_iId;
	}
}
