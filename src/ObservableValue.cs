/*
 * A UnityEvent that stores a value and invokes its listeners with it on every assignment, even
 * when the value is unchanged.
 */
using UnityEngine;
using UnityEngine.Events;

public class ObservableValue<T> : UnityEvent<T>
{
    private T _value;

    public T Value
    {
        get => _value;
        set
        {
            _value = value;
            Invoke(_value);
        }
    }

    public override string ToString()
    {
        T val = _value == null ? default(T) : _value;
        return val == null ? "null" : val.ToString();
    }
}
