/*
 * An empty StrangeIoC signal dispatched when the rate-us popup closes.
 */
using strange.extensions.signal.impl;
public class RateUsCloseSignal:Signal{ }
