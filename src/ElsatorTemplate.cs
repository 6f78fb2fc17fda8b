/*
 * Empty subclass; all members come from ElsatorTemplateLevel.
 */
using Parse;

public class ElsatorTemplate : ElsatorTemplateLevel
{
}
