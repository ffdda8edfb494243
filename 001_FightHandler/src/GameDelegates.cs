/// <summary>
/// Callback types for a message-box button and for a shop confirmation that carries an order and a
/// count.
/// </summary>
public delegate void MessageClickHandler();

public delegate void ShopSureCallback(int buyOrder = 0, int buyCount = 1);
