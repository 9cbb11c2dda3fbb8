/*
 * A serializable hook that forwards a call to a named method on a target object through Unity's
 * SendMessage; a missing target does nothing, while RequireReceiver makes Unity report an error
 * when no component has that method.
 */
using UnityEngine;

[System.Serializable]
public class ForwardEvent
{
    public GameObject Target;
    public string FunctionName;
    public GameObject Sender;
    public bool IncludeParameter;
    public string Parameter = string.Empty;

    public void Execute(object parameters)
    {
        if (Target != null)
        {
            Target.SendMessage(FunctionName, parameters, SendMessageOptions.RequireReceiver);
        }
    }

    /// <summary>
    /// Picked when the argument is statically a MonoBehaviour; with IncludeParameter the receiver
    /// gets a SenderParameters holding the sender and Parameter, otherwise the sender alone.
    /// </summary>
    public void Execute(MonoBehaviour sender)
    {
        if (Target != null)
        {
            if (IncludeParameter)
            {
                Target.SendMessage(FunctionName, new SenderParameters(sender, Parameter), SendMessageOptions.RequireReceiver);             
            }
            else
            {
                Target.SendMessage(FunctionName, sender, SendMessageOptions.RequireReceiver); 
            }            
        }
    }

    public class SenderParameters
    {
        public MonoBehaviour Sender;
        public string Parameter;

        public SenderParameters(MonoBehaviour sender, string parameter)
        {
            this.Sender = sender;
            this.Parameter = parameter;
        }
    }
}
