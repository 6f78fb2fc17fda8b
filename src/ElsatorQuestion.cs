/*
 * Runtime question with up to six choice texts. active_question is static and marks the question
 * currently asked. canvas_question reads it to build its buttons, and submit sends the chosen
 * answer to LoggingManager together with the question's hash and timing.
 */
using UnityEngine;
using UnityEngine.UI;
using Parse;

public class ElsatorQuestion : ElsatorBase3d
{
    public static ElsatorQuestion active_question = null;
    public bool should_ask;
    public string timing = string.Empty;
    public string question = string.Empty;
    public int choice_count = 2;
    public string choice_0 = string.Empty;
    public string choice_1 = string.Empty;
    public string choice_2 = string.Empty;
    public string choice_3 = string.Empty;
    public string choice_4 = string.Empty;
    public string choice_5 = string.Empty;

    public void set_should_ask(bool enable)
    {
        should_ask = enable;
    }

    public void submit(string choice_key, int choice_index)
    {
        // Logs the choice key as given, plus the matching text looked up by index.
        LoggingManager.get_instance().question_answer(hash, question, choice_key, get_choice_text_by_index(choice_index), timing);
    }

    /// <summary>
    /// Reads from the static active_question, not from this instance. Indexes outside 0 to 5 return
    /// an empty string.
    /// </summary>
    public string get_choice_text_by_index(int index)
    {
        switch (index)
        {
            case 0:
                {
                    return ElsatorQuestion.active_question.choice_0;
                }
            case 1:
                {
                    return ElsatorQuestion.active_question.choice_1;
                }
            case 2:
                {
                    return ElsatorQuestion.active_question.choice_2;
                }
            case 3:
                {
                    return ElsatorQuestion.active_question.choice_3;
                }
            case 4:
                {
                    return ElsatorQuestion.active_question.choice_4;
                }
            case 5:
                {
                    return ElsatorQuestion.active_question.choice_5;
                }
            default:
                {
                    return string.Empty;
                }
        }
    }
}
