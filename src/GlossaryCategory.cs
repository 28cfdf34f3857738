// The sections of the glossary; GLOSSARY_CATEGORY_0001 is the title of Battle. A Glossary entry
// belongs to the category whose value is its own value divided by 100.
public enum GlossaryCategory
{
	Battle = 1,
	Units = 2,
	Quest = 3,
	Social = 4,
}
