/*
 * Holds one question record as plain public fields, with no behavior of its own.
 */
using Newtonsoft.Json;
using UnityEngine;

public class QuestionModel
{
    public int id;

    public string desc;

    public string question_id;

    public string content_type;

    public string play_url;

    public string answer;

    public string error_answer;
}
