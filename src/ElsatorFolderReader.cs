/*
 * Empty subclass; ids, colors and fill are inherited from ElsatorBaseReader.
 */
using Parse;

public class ElsatorFolderReader : ElsatorBaseReader
{
	
}
