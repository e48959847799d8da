/*
 * Empty attribute class that carries no data and only marks whatever it is applied to.
 */
using System;

public class TutorialSceneObject : Attribute 
{
}
