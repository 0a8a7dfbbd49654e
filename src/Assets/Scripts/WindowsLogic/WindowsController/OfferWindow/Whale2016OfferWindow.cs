/*
 * Uses `TimerOfferWindow` unchanged for the "Whale2016" offer.
 */
using UnityEngine;

public class Whale2016OfferWindow : TimerOfferWindow
{
	
}
