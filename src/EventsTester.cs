/*
 * Exercises the event bus on Start. HandleEventOne is subscribed to TestEvent, so the TestEvent
 * publish logs "event 1". The MessageEvent publish finds no list for its type and returns without
 * calling anything.
 */
using UnityEngine;

public class EventsTester : MonoBehaviour, IReceiver<MessageEvent>
{
    private void Start()
    {
        EventBus.Instance.Subscribe<TestEvent>(HandleEventOne);
        EventBus.Instance.Publish(new TestEvent());
        EventBus.Instance.Publish(new MessageEvent { message = "Hi" });
    }

    private void Update()
    {
        
    }

    public void Receive(MessageEvent t)
    {
    }

    public void HandleEventOne(IEvent e)
    {
        Debug.Log("event 1");
    }

    public void HandleEventTwo(IEvent e)
    {
        Debug.Log("event 2" + ((MessageEvent)e).message);
    }
}

public class TestEvent : IEvent
{

}

public class MessageEvent : IEvent
{
    public string message;
}
