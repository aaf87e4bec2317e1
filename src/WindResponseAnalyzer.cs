/*
 * Estimates how a building made of plan-view structural elements responds to wind, and logs the
 * results. Each public RunAnalysis method first sets windDirection, then calls
 * CalculateSectionProperties, then CalculateDynamicResponse, then LogResults. These steps must run
 * in that order because they pass results through shared fields: the section step fills
 * totalStiffness and horizontalWindDimension, and the dynamic step reads them to set
 * naturalFrequency and staticDeflection. The analysis steps read only the x and z parts of
 * windDirection.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindResponseAnalyzer : MonoBehaviour
{
    public float buildingHeight = 100f;
    public float buildingMass = 50000f;
    public float modulusOfElasticity = 3e10f;
    public Vector3 windDirection = new Vector3(1f, 0f, 0f);
    public float windPressure = 500f;
    public float dragCoefficient = 1.3f;
    public List<GameObject> structuralElements = new List<GameObject>();


    float naturalFrequency;
    float totalStiffness;
    float staticDeflection;
    Vector2 weightedCenterOfMass;
    float totalWeight;
    float horizontalWindDimension;


    /// <summary>
    /// Treats the building as a cantilever beam. effectiveStiffness is the tip stiffness 3EI/H³,
    /// and naturalFrequency uses the first-mode constant 1.875. With the defaults, generalizedMass
    /// is 50000·1000/100 = 500000.
    /// </summary>
    private void CalculateDynamicResponse()
    {
        float generalizedMass = (buildingMass * 1000) / buildingHeight;
        float effectiveStiffness = (3 * modulusOfElasticity * totalStiffness) / Mathf.Pow(buildingHeight, 3);
        float beta = 1.875f;
        naturalFrequency = (Mathf.Pow(beta, 2) / (2 * Mathf.PI * Mathf.Pow(buildingHeight, 2))) *
                           Mathf.Sqrt((modulusOfElasticity * totalStiffness) / generalizedMass);
        // The building height times the across-wind plan width gives the loaded area.
        float effectiveHeight = buildingHeight * horizontalWindDimension;
        float deflection = (windPressure * 9.81f * dragCoefficient * effectiveHeight) / effectiveStiffness;
        // Scales the deflection by (2π·naturalFrequency)². LogResults later divides this result by
        // 9.81 and multiplies it by 1000.
        staticDeflection = Mathf.Pow(2 * Mathf.PI * naturalFrequency, 2) * deflection;
    }
    private void CalculateSectionProperties()
    {
        totalStiffness = 0f;
        weightedCenterOfMass = Vector2.zero;
        totalWeight = 0;

        List<float> weights = new List<float>();
        List<Vector2> positions = new List<Vector2>();


        List<float> momentsOfInertiaX = new List<float>();
        List<float> momentsOfInertiaZ = new List<float>();

        // Only elements that are not skipped add entries, so the four per-element lists stay
        // index-aligned.
        foreach (GameObject element in structuralElements)
        {
            Vector3 bounds = Vector3.zero;
            if (element.GetComponent<BoxCollider>() != null)
            {
                // A BoxCollider size is scaled by localScale only. The MeshRenderer branch instead
                // uses the renderer's world-space bounding box.
                bounds = Vector3.Scale(element.GetComponent<BoxCollider>().size, element.transform.localScale);
            }
            else if (element.GetComponent<MeshRenderer>() != null)
            {
                bounds = element.GetComponent<MeshRenderer>().bounds.size;
            }
            else
            {
                Debug.LogError(BarKeys.StringTable.eva() + element.name + BarKeys.StringTable.fgu());
                continue;
            }

            float width = bounds.x;
            float depth = bounds.z;
            // Plan area stands in for weight. For an element 2 wide and 4 deep, weight is 8, Ix is
            // 2·4³/12 ≈ 10.67, and Iz is 4·2³/12 ≈ 2.67.
            float weight = width * depth;

            Vector3 pos = element.transform.position;
            Vector2 position = new Vector2(pos.x, pos.z);

            float Ix = width * Mathf.Pow(depth, 3) / 12;
            float Iz = depth * Mathf.Pow(width, 3) / 12;
            weights.Add(weight);
            positions.Add(position);

            momentsOfInertiaX.Add(Ix);
            momentsOfInertiaZ.Add(Iz);

            weightedCenterOfMass += weight * position;
            totalWeight += weight;
        }

        // With no usable elements, totalWeight is 0, and this division gives NaN components.
        weightedCenterOfMass /= totalWeight;

        totalStiffness = 0f;

        // This is the plan wind direction rotated 90°, giving the across-wind axis. For wind along
        // +x it is (0,1). If the plan direction is zero, the axis stays zero.
        Vector2 windDirHorizontal = new Vector2(-windDirection.z, windDirection.x);
        windDirHorizontal.Normalize();

        List<float> projections = new List<float>();
        foreach (Vector2 position in positions)
        {
            float projection = Vector2.Dot(position - weightedCenterOfMass, windDirHorizontal);
            projections.Add(projection);
        }

        for (int i = 0; i < weights.Count; i++)
        {
            // Adds the parallel-axis term to the area moments. For wind along +x this is Ix plus
            // weight times the squared z-offset from the centroid.
            float localStiffness = windDirHorizontal.y * windDirHorizontal.y * momentsOfInertiaX[i] +
                                   windDirHorizontal.x * windDirHorizontal.x * momentsOfInertiaZ[i] +
                                   weights[i] * Mathf.Pow(projections[i], 2);
            totalStiffness += localStiffness;
        }
        float minProjection = float.PositiveInfinity;
        float maxProjection = float.NegativeInfinity;

        foreach (Vector2 position in positions)
        {
            float projection = Vector2.Dot(position - weightedCenterOfMass, windDirHorizontal);
            if (projection < minProjection)
            {
                minProjection = projection;
            }
            if (projection > maxProjection)
            {
                maxProjection = projection;
            }
        }
        // This is the spread of element centres along the across-wind axis, not of element edges.
        // A single element gives 0.
        horizontalWindDimension = maxProjection - minProjection;
    }


    public void RunAnalysisAtLevelA()
    {
        // Keeps only the plan heading and then adds a fixed vertical component. Because the
        // section step rebuilds its axis from x and z and then normalizes it, that vertical part
        // does not change the computed results.
        Vector2 planDirection = new Vector2(windDirection.x, windDirection.z).normalized;
        windDirection = new Vector3(planDirection.x, 1105, planDirection.y);
        windDirection = windDirection.normalized;
        CalculateSectionProperties();
        CalculateDynamicResponse();
        LogResults();
    }
    private void LogResults()
    {
        // The log text comes from BarKeys.StringTable entries, with each computed value placed
        // between two of them.
        Debug.Log(BarKeys.StringTable.fgv());
        Debug.Log(BarKeys.StringTable.fgw() + totalStiffness.ToString(BarKeys.StringTable.qu()) + BarKeys.StringTable.fgx());
        Debug.Log(BarKeys.StringTable.fgy() + naturalFrequency.ToString(BarKeys.StringTable.qu()) + BarKeys.StringTable.fgz());
        Debug.Log(BarKeys.StringTable.fha() + staticDeflection.ToString(BarKeys.StringTable.qu()) + BarKeys.StringTable.fhb());
        Debug.Log(BarKeys.StringTable.fha() + (staticDeflection / 9.81f * 1000).ToString(BarKeys.StringTable.qu()) + BarKeys.StringTable.fhc());
        Debug.Log(BarKeys.StringTable.fhd());
    }


    public void RunAnalysisAtLevelB()
    {
        Vector2 planDirection = new Vector2(windDirection.x, windDirection.z).normalized;
        windDirection = new Vector3(planDirection.x, -5425, planDirection.y);
        windDirection = windDirection.normalized;
        CalculateSectionProperties();
        CalculateDynamicResponse();
        LogResults();
    }


    public void RunAnalysisAtGroundLevel()
    {
        // Removes the vertical component. If x and z are both zero, normalizing gives a zero
        // vector.
        windDirection = new Vector3(windDirection.x, 0, windDirection.z);
        windDirection = windDirection.normalized;
        CalculateSectionProperties();
        CalculateDynamicResponse();
        LogResults();
    }
    public void RunAnalysisAtLevelC()
    {
        Vector2 planDirection = new Vector2(windDirection.x, windDirection.z).normalized;
        windDirection = new Vector3(planDirection.x, 4072, planDirection.y);
        windDirection = windDirection.normalized;
        CalculateSectionProperties();
        CalculateDynamicResponse();
        LogResults();
    }
}
