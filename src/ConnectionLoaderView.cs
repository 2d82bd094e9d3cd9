/*
 * Window view for the connection loader; it adds no behaviour of its own.
 */
using DG.Tweening;
using UnityEngine;

public class ConnectionLoaderView : BaseWindowView<Model, EmptyController<Model>>
{

}
