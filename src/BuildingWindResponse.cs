/*
 * Estimates how a building made of box-collider elements responds to wind: it derives plan
 * geometry, a bending moment of inertia about the axis across the wind, mass and height, and then
 * displacement, natural frequency and acceleration. CalculateFlatWindResponse is the entry point.
 * It flattens and normalizes windDirection and calls vodaForWind, which fills the shared geometry
 * fields. It then computes mass and sends buildings under 30 m to calculateIstd, and taller ones
 * to calculateTmm and then calculateIp. The results go into public fields, so a failed check
 * leaves earlier values in place.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BuildingWindResponse : MonoBehaviour
{
    /// <summary>
    /// Multiplied by 9.81, dragCoefficient and the facade area (height times buildingWidth) to get
    /// the lateral force in calculateTmm.
    /// </summary>
    public float windPressure;
    public float dragCoefficient = 1.3f;
    public float modulusOfElasticity = 30e9f;
    public int numFloors = 17;
    public float slabThickness = 0.3f;
    
    /// <summary>
    /// Only the x and z parts are used; CalculateFlatWindResponse zeroes y and normalizes this
    /// before each run.
    /// </summary>
    public Vector3 windDirection = new Vector3(1, 0, 0);
    
    public float floorHeight;
    public float weightFloor;
    public float sumLoads;
    public float buildingMass;
    /// <summary>
    /// Each element needs a BoxCollider; elements without one are logged and left out of every sum
    /// and bound.
    /// </summary>
    public List<GameObject> structuralElements = new List<GameObject>();
    public float buildingWidth;
    /// <summary>
    /// Any positive value replaces the buildingWidth measured from the element centroids.
    /// </summary>
    public float buildingWidthManual;
    public float buildingHeight = 0;
    public Vector2 centroid;
    public float totalArea;
    public float buildingPlanWidth;
    public float buildingPlanDepth;
    public float momentOfInertia;
    
    public float naturalFrequency;
    public float maxAcceleration;
    public float maxDisplacement;

    /// <summary>
    /// Returns false, with fields possibly half-updated, when area, width, floor height or inertia
    /// come out non-positive. It makes one pass per element for area, centroid, own inertia and
    /// plan bounds, then a second pass that moves each inertia to the combined centroid.
    /// </summary>
    private bool vodaForWind()
    {
        List<float> areas = new List<float>();
        List<Vector2> centroids = new List<Vector2>();
        List<float> momentOfInertias = new List<float>();

        totalArea = 0;
        Vector2 weightedSum = Vector2.zero;
        // Ends as the smallest collider height, so elements 3.0 and 2.7 tall with a 0.3 slab give
        // floorHeight 3.0.
        float minY = 1000f;
        float xMin = float.PositiveInfinity;
        float xMax = float.NegativeInfinity;
        float zMin = float.PositiveInfinity;
        float zMax = float.NegativeInfinity;

        Vector2 windDirection2D = new Vector2(windDirection.x, windDirection.z).normalized;
        Vector2 perpendicularWindDirection2D = new Vector2(-windDirection2D.y, windDirection2D.x).normalized;

        foreach (var element in structuralElements)
        {
            Vector3 position = Vector3.zero;
            BoxCollider collider = element.GetComponent<BoxCollider>();
            if (collider == null)
            {
                Debug.LogError("Missing BoxCollider component on " + element.name + ". Skipping calculation.");
                continue;
            }

            // Size comes from localScale here, while the plan bounds below use lossyScale.
            Vector3 size = Vector3.Scale(collider.size, element.transform.localScale);
            position = element.transform.position;

            float element_width = size.x;
            float element_depth = size.z;
            float element_height = size.y;

            float area = element_width * element_depth;

            Vector2 center = new Vector2(position.x, position.z);

            float Ix = (element_width * Mathf.Pow(element_depth, 3)) / 12.0f;
            float Iy = (element_depth * Mathf.Pow(element_width, 3)) / 12.0f;

            float yRotationAngle = element.transform.eulerAngles.y * Mathf.Deg2Rad;

            Vector2 elementDirection = new Vector2(Mathf.Cos(yRotationAngle), Mathf.Sin(yRotationAngle)).normalized;
            // The yaw is mapped onto the (x, z) plane. With wind along +x the perpendicular is
            // (0,1), so yaw 0 gives alignment 0 and Ig = Iy, and yaw 90 gives alignment 1 and Ig =
            // Ix.
            float alignment = Vector2.Dot(elementDirection, perpendicularWindDirection2D);
            float sinTheta = Mathf.Sqrt(1f - alignment * alignment);

            float Ig = Ix * alignment * alignment + Iy * sinTheta * sinTheta;

            areas.Add(area);
            centroids.Add(center);
            momentOfInertias.Add(Ig);

            weightedSum += area * center;
            totalArea += area;
            if (element_height < minY)
            {
                minY = element_height;
            }

            Vector3 worldScale = Vector3.Scale(collider.size, element.transform.lossyScale);
            float minX = position.x - Mathf.Abs(worldScale.x) / 2;
            float maxX = position.x + Mathf.Abs(worldScale.x) / 2;
            float zMinCurrent = position.z - Mathf.Abs(worldScale.z) / 2;
            float zMaxCurrent = position.z + Mathf.Abs(worldScale.z) / 2;
            if (minX < xMin)
            {
                xMin = minX;
            }
            if (maxX > xMax)
            {
                xMax = maxX;
            }
            if (zMinCurrent < zMin)
            {
                zMin = zMinCurrent;
            }
            if (zMaxCurrent > zMax)
            {
                zMax = zMaxCurrent;
            }
        }

        buildingPlanWidth = xMax - xMin;
        buildingPlanDepth = zMax - zMin;

        floorHeight = minY + slabThickness;

        if (totalArea <= 0)
        {
            Debug.LogError("Total area is zero or negative, cannot continue calculation.");
            return false;
        }

        centroid = weightedSum / totalArea;

        float dMin = float.PositiveInfinity;
        float dMax = float.NegativeInfinity;
        momentOfInertia = 0;

        for (int i = 0; i < centroids.Count; i++)
        {
            // Signed offset of each centroid across the wind; centroids at -5 and +5 give
            // buildingWidth 10, measured centroid to centroid and not edge to edge.
            float distanceToAxis = Vector2.Dot(centroids[i] - centroid, perpendicularWindDirection2D);
            if (distanceToAxis < dMin)
            {
                dMin = distanceToAxis;
            }
            if (distanceToAxis > dMax)
            {
                dMax = distanceToAxis;
            }

            // Parallel-axis step: the element's own inertia plus area times squared offset from
            // the combined centroid.
            float Io_x = momentOfInertias[i] + areas[i] * Mathf.Pow(distanceToAxis, 2);
            momentOfInertia += Io_x;
        }

        buildingWidth = dMax - dMin;

        if (buildingWidthManual > 0f)
        {
            buildingWidth = buildingWidthManual;
        }

        if (buildingWidth <= 0)
        {
            Debug.LogError("Calculated building width is zero or negative, cannot continue calculation.");
            return false;
        }

        float exponent = 1f;

        if (floorHeight <= 0)
        {
            Debug.LogError("Floor height is not set or set to zero, cannot continue calculation.");
            return false;
        }

        buildingHeight = floorHeight * numFloors;
        // Always equals numFloors, so with 17 floors the summed inertia is divided by 17.
        float heightRatio = buildingHeight / floorHeight;
        momentOfInertia *= Mathf.Pow(heightRatio, -exponent);

        if (momentOfInertia <= 0)
        {
            Debug.LogError("Calculated moment of inertia is zero or negative, cannot continue calculation.");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Runs the same calculation as CalculateFlatWindResponse.
    /// </summary>
    public void CalculateWindDisplacementNew()
    {
        CalculateFlatWindResponse();
    }

    public void CalculateFlatWindResponse()
    {
        // The vertical part is dropped before the zero check, so a purely vertical wind vector is
        // rejected as zero.
        windDirection = new Vector3(windDirection.x, 0f, windDirection.z);
        if (windDirection == Vector3.zero)
        {
            Debug.LogError("Wind direction vector is zero. Please set a valid wind direction.");
            return;
        }
        windDirection.Normalize();
        if (!vodaForWind())
        {
            return;
        }

        // The same height vodaForWind assigned.
        buildingHeight = floorHeight * numFloors;
        if (buildingHeight <= 0)
        {
            Debug.LogError("Calculated building height is zero or negative, cannot continue calculation.");
            return;
        }

        // The total element area times floorHeight, scaled by 2500 and 1.1, is summed with
        // weightFloor and sumLoads and then spread per metre of floor height.
        float totalSlabWeightPerM2 = totalArea * floorHeight * 2500f * 1.1f;
        float slabWeightPerMeterHeight = (totalSlabWeightPerM2 + weightFloor + sumLoads) / floorHeight;
        // A second term from the plan bounding box and slab thickness is added once per floor.
        float floorPlanVolume = buildingPlanWidth * buildingPlanDepth * slabThickness * 2500f;
        float nonStructuralElementsMass = floorPlanVolume * numFloors;
        buildingMass = slabWeightPerMeterHeight * buildingHeight + nonStructuralElementsMass;
        float massPerMeterHeight = buildingMass / buildingHeight;
        if (massPerMeterHeight <= 0)
        {
            Debug.LogError("Mass per unit height is zero or negative, cannot continue calculation.");
            return;
        }

        // Below 30 m only calculateIstd runs, so naturalFrequency, maxDisplacement and
        // maxAcceleration are not assigned on that path.
        float heightThreshold = 30f;
        if (buildingHeight < heightThreshold)
        {
            Debug.LogWarning($"enter into simplified model because building height is below {heightThreshold} m");
            calculateIstd();
            return;
        }

        calculateTmm(massPerMeterHeight);
        calculateIp(true);
    }

    /// <summary>
    /// Treats the building as a cantilever of height buildingHeight with rigidity
    /// modulusOfElasticity times momentOfInertia. Each failed check returns early and leaves the
    /// fields it has not reached at their previous values.
    /// </summary>
    private void calculateTmm(float massPerMeterHeight)
    {
        if (massPerMeterHeight <= 0)
        {
            Debug.LogError("Cannot calculate natural frequency with zero or negative system mass.");
            return;
        }

        if (momentOfInertia <= 0)
        {
            Debug.LogError("Cannot calculate stiffness with zero or negative moment of inertia.");
            return;
        }

        // Tip stiffness of a cantilever, 3EI/H³; doubling the height cuts it to one eighth.
        float stiffnessK = 3.0f * modulusOfElasticity * momentOfInertia / Mathf.Pow(buildingHeight, 3);
        if (stiffnessK <= 0)
        {
            Debug.LogError("Calculated stiffness (k) is zero or negative, cannot calculate natural frequency.");
            return;
        }

        float firstModeBeta = 1.875f;

        float betaLSquared = modulusOfElasticity * momentOfInertia / massPerMeterHeight;
        if (betaLSquared <= 0)
        {
            Debug.LogError("Calculated value (beta^2 * L^4) is zero or negative, cannot calculate natural frequency.");
            return;
        }

        // First-mode cantilever frequency, beta squared over 2π H², times the square root of EI
        // over mass per metre; a 51 m building gives 3.5156 / (2π · 2601) times that root.
        naturalFrequency = Mathf.Pow(firstModeBeta, 2) / (2 * Mathf.PI * Mathf.Pow(buildingHeight, 2)) * Mathf.Sqrt(betaLSquared);

        float area = buildingHeight * buildingWidth;
        if (area <= 0)
        {
            Debug.LogError("Building area is zero or negative, cannot calculate Drag Force.");
            return;
        }

        const float g = 9.81f;

        float force = windPressure * g * dragCoefficient * area;

        // Static deflection under the whole force acting on the tip stiffness.
        maxDisplacement = force / stiffnessK; 

        if (float.IsNaN(maxDisplacement) || float.IsInfinity(maxDisplacement))
        {
            Debug.LogError("Maximum displacement is NaN or Infinity.");
            return;
        }

        // Harmonic motion at the natural frequency: angular frequency squared times the
        // displacement amplitude.
        maxAcceleration = Mathf.Pow(2 * Mathf.PI * naturalFrequency, 2) * maxDisplacement;

        if (float.IsNaN(maxAcceleration) || float.IsInfinity(maxAcceleration))
        {
            Debug.LogError("Maximum acceleration is NaN or Infinity.");
            return;
        }
    }

    /// <summary>
    /// Reached only for buildings under 30 m; it logs an error when the facade area is non-positive
    /// and assigns no fields.
    /// </summary>
    private void calculateIstd()
    {
        float area = buildingHeight * buildingWidth;
        if (area <= 0)
        {
            Debug.LogError("Building area is zero or negative, cannot calculate Drag Force.");
            return;
        }
    }

    /// <summary>
    /// Called only on the 30 m and taller path, right after calculateTmm, with includeDynamics set
    /// to true.
    /// </summary>
    private void calculateIp(bool includeDynamics)
    {
    }
}
