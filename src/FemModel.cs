using System;
using UnityEngine;

/// <summary>
/// The FE model that NeuralClassifier hands over to once its pilons are placed: bja starts the run
/// and biz finishes it, ten seconds later.
/// </summary>
public class FemModel : MonoBehaviour
{
    public void bja()
    {
        throw new NotImplementedException();
    }

    public void biz()
    {
        throw new NotImplementedException();
    }
}
