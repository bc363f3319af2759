/*
 * Integer stepper widget that shows value plus suffix and raises OnValueChanged on user steps. A
 * tap steps once through ValueIncreased or ValueDecreased. Holding a button sets valueChanging,
 * and Update then keeps stepping by one about every 0.2 seconds until release. SetValue and
 * SetMinMaxValue update the display without raising the event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ValueChange : MonoBehaviour
{
    public int value = 0;

    public string suffix = "";

    public Text ValueText;
    public Text ValueRangeText;

    /// <summary>
    /// -1, 0 or +1: the amount CalculateValue adds per step.
    /// </summary>
    int sign = 0;
    bool valueChanging = false;

    /// <summary>
    /// Time of the last step; Update waits until more than 0.2 s have passed since it.
    /// </summary>
    float signedTime;

    int valuemin = 0;
    /// <summary>
    /// No upper bound applies until SetMinMaxValue sets one.
    /// </summary>
    int valuemax = int.MaxValue;
    int valuestep = 0;

    public event Action OnValueChanged = delegate { };

    public void SetMinMaxValue(int _value, int _valuemin, int _valuemax, int _valuestep)
    {
        // The value is clamped before the range is stored, e.g. 30 with range 1..25 becomes 25; if
        // min exceeds max, min wins.
        if (_value > _valuemax)
        {
            _value = _valuemax;
        }

        if (_value < _valuemin)
        {
            _value = _valuemin;
        }

        SetValue(_value);

        valuemin = _valuemin;
        valuemax = _valuemax;
        valuestep = _valuestep;
        // Only the step is displayed; it does not change how far each step moves.
        ValueRangeText.text = valuestep.ToString();
    }

    public void SetValue(int _val)
    {
        value = _val;
        ValueText.text = value.ToString() + suffix;
    }

    public void ValueIncresePressed()
    {
        // During a mission, hold presses and releases are ignored.
        if(GameStateManager.IsMission)
        {
            return;
        }
        valueChanging = true;
        sign = 1;
    }

    public void ValueIncreseRelease()
    {
        if (GameStateManager.IsMission)
        {
            return;
        }
        valueChanging = false;
        sign = 0;
    }

    public void ValuenDecreasePressed()
    {
        if (GameStateManager.IsMission)
        {
            return;
        }
        valueChanging = true;
        sign = -1;
    }

    public void ValuenDecreaseRelease()
    {
        if (GameStateManager.IsMission)
        {
            return;
        }
        valueChanging = false;
        sign = 0;
    }

    public void ValueIncreased()
    {
        sign = 1;
        CalculateValue();
        sign = 0;
    }

    public void ValueDecreased()
    {
        sign = -1;
        CalculateValue();
        sign = 0;
    }

    void CalculateValue()
    {
        signedTime = Time.time;
        value += sign;

        // Clamped to the stored range: at 25 with max 25 an increase stays at 25, but
        // OnValueChanged still fires.
        if (value < valuemin)
        {
            value = valuemin;
        }
        else if (value > valuemax)
        {
            value = valuemax;
        }
        ValueText.text = value.ToString() + suffix;
        OnValueChanged();
    }


    void Update()
    {
        // Checked every frame, so holding for one second gives about five steps; the first step
        // can come at once if the last change was more than 0.2 s ago.
        if(valueChanging && Time.time - signedTime > 0.2f)
        {
            CalculateValue();
        }
    }


}
