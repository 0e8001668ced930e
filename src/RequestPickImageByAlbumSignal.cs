/*
 * Payload-free signal that asks for an image to be picked from the album.
 */
using UnityEngine;
using strange.extensions.signal.impl;


public class RequestPickImageByAlbumSignal : Signal{}
