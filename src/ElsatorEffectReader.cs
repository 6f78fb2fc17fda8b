/*
 * Empty subclass; all fields and fill come from ElsatorBaseReader.
 */
using UnityEngine;
using Parse;

public class ElsatorEffectReader : ElsatorBaseReader
{
}
