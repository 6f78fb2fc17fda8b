/*
 * Shows the active question and one button per choice, two per row. Each button's name carries its
 * index and gets its own callback. Pressing a button clears should_ask, logs the answer through
 * submit, then asks the active cinema to check questions for that timing.
 */
using UnityEngine;
using UnityEngine.UI;

public class canvas_question : canvas_base
{
    private Text question_text;

    public override void on_start()
    {
        base.on_start();

        init_events();
        init_ui();
    }

    void init_events()
    {
    }

    void on_choice(object data)
    {
        GameObject go = data as GameObject;
        // From "on_choice_3" the index is 3 and the key is "choice_3".
        string name = go.name.Replace("on_choice_", string.Empty);
        int number = int.Parse(name);
        string temp = go.name.Replace("on_", string.Empty);
        choiced(temp, number);
    }

    void choiced(string choice_key, int choice_index)
    {
        ElsatorQuestion.active_question.should_ask = false;
        ElsatorQuestion.active_question.submit(choice_key, choice_index);
        string timing = ElsatorQuestion.active_question.timing;
        elsator_cinema.active.question_check(timing);
    }

    void init_ui()
    {
        question_text = gameObject.find_from_children("question_text").GetComponent<Text>();
        question_text.text = ElsatorQuestion.active_question.question;

        init_chioce();
    }

    public override void on_update()
    {
        base.on_update();
    }

    void init_chioce()
    {
        GameObject prefab = Resources.Load("Prefabs/canvas_element/on_choice") as GameObject;
        float x_offset = 400;
		float y_offset = -80;

        // choice_count sets how many buttons appear; counts above 6 give buttons with empty text.
        int count = ElsatorQuestion.active_question.choice_count;

        for (int i = 0; i < count; i++)
        {
            GameObject grid = GameObject.Instantiate(prefab, this.gameObject.transform) as GameObject;
            RectTransform grid_rect = grid.GetComponent<RectTransform>();
			// Two columns: choice 3 lands in column 1, row 1, offset 400 to the right and 80 down.
			int l = i % 2;
			int q = i / 2;
			grid_rect.localPosition += new Vector3(x_offset * l, y_offset * q, 0);

			string name = "on_choice_" + i;
			grid.name = name;
			// Each choice registers its own callback under the button's name.
			EventManager.get_instance().add_callback(name, (data) =>
			                                         {
				on_choice(data);
			});
			string text = ElsatorQuestion.active_question.get_choice_text_by_index(i);

			Text[] texts = grid.GetComponentsInChildren<Text>();
			for (int j = 0; j < texts.Length; j++)
			{
				texts[j].text = text;
			}
		}
	}
}
