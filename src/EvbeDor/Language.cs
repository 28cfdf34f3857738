/*
 * Lists three client languages plus All, set to 999, apart from 0 to 2.
 */
namespace EvbeDor
{
	public enum Language {
		English,
		Chinese,	// zh-CN	
		Japanese,
		All=999
	}
}
