/*
 * Attribute carrying one integer order value, set in the constructor and read back through
 * GetOrder.
 */
using System;

public class TutorialBehaviourOrder : System.Attribute {
    private int order;
    public TutorialBehaviourOrder(int order)
    {
        this.order = order;
    }
    
    public int GetOrder()
    {
        return order;
    }
}
