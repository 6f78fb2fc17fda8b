/*
 * Holds one question's text, timing, choice count and six choice slots. choice_count defaults to
 * 2, and type "Question" marks the kind.
 */
using UnityEngine;
using Parse;

/// <summary>
/// Parsed question, copied into ElsatorQuestion at load.
/// </summary>
public class ElsatorQuestionReader : ElsatorBaseReader
{
    public string type = "Question";
    public string timing = string.Empty;
    public string question = string.Empty;
    public int choice_count = 2;
    public string choice_0 = string.Empty;
    public string choice_1 = string.Empty;
    public string choice_2 = string.Empty;
    public string choice_3 = string.Empty;
    public string choice_4 = string.Empty;
    public string choice_5 = string.Empty;
}
