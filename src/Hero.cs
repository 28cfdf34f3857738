/// <summary>
/// The heroes the player leads into battle, numbered as QuestStatus.m_currenthID holds them and as
/// CharacterMeshController indexes its hero models (index 0 is left unused).
/// </summary>
public enum Hero
{
	Hiro = 1,
	HoneyLemon,
	Fred,
	GoGoTamago,
	WasabiNoGinger,
	Baymax
}
