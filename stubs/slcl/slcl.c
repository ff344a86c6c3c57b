/*
 * Stand-in for the vendor's native correction-table calibration library (module "slcl"), NOT the
 * real library, which cannot be had here. It exports the symbols that CalLib64's slclPINVOKE
 * imports and keeps real state, but it does no real correction-table mathematics: a table is a
 * calibration factor, x/y stretch factors, x/y/z offsets in bits, ABC coefficients (z = A + B*z +
 * C*z^2) and the ct5 readme parameters, and every call works on that state in the plainest way.
 * The licence is never granted: slcl_activate always refuses, and every table call answers
 * LIB_ACCESS_DENIED until slcl_standin_unlock_for_tests is called, which only tests do.
 * Build: gcc -shared -fPIC -o libslcl.so slcl.c -lm
 */
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

enum { NO_ERROR, ACTIVATION_CODE_INVALID, LIB_ACCESS_DENIED, WRONG_FILE_EXTENSION, COULD_NOT_OPEN_CORR_FILE,
       WRONG_FILE_SIZE, CHECKSUM_INVALID, BAD_HANDLE, WRONG_TABLETYPE, TABLE_NOT_3D, CALCULATION_FAILED,
       MISSING_README_PARAMS, INSUFFICIENT_MEMORY, INTERPOLATION_FAILED, SPLINE_INVERSION_FAILED,
       BAD_DIRECTION_VECTOR, RADIUS_TOO_SMALL, FUNCTION_CALL_NOT_ALLOWED, ANGLE_OUT_OF_BOUNDS };

typedef struct { unsigned int Major, Minor, Revision; } VersionInfo;
typedef struct { double OffsetTermA, LinTermB, QuadTermC; } slcl_abc_pol_coefficients;
typedef struct { double XStretchFactor, YStretchFactor; } slcl_stretch_factors;
typedef struct { unsigned int XYCalibrationOptions, NewCalibrationFactor; double RestrictionScaling, ToleranceUM; } slcl_xy_calibration_settings;
typedef struct {
    double MaxDeviationOverallMM, StdDeviationOverallMM, StdDeviationXMM, StdDeviationYMM, RegularizationFactor;
    double NewXMinMM, NewXMaxMM, NewYMinMM, NewYMaxMM;
    unsigned int MaxPolyOrder, GalvoLimitsReached;
} slcl_xy_calibration_interpolation_results;
typedef struct { double ZRange, F1, F2, F3, F4; } slcl_ct5_table_readme_parameters;
typedef void (*slcl_callback)(const char *, unsigned int, void *);

#define STRUCT(S) \
    S *new_##S(void) { return calloc(1, sizeof(S)); } \
    void delete_##S(S *p) { free(p); }
#define FIELD(S, T, F) \
    T S##_##F##_get(S *p) { return p->F; } \
    void S##_##F##_set(S *p, T v) { p->F = v; }

STRUCT(VersionInfo)
FIELD(VersionInfo, unsigned int, Major) FIELD(VersionInfo, unsigned int, Minor) FIELD(VersionInfo, unsigned int, Revision)
STRUCT(slcl_abc_pol_coefficients)
FIELD(slcl_abc_pol_coefficients, double, OffsetTermA) FIELD(slcl_abc_pol_coefficients, double, LinTermB)
FIELD(slcl_abc_pol_coefficients, double, QuadTermC)
STRUCT(slcl_stretch_factors)
FIELD(slcl_stretch_factors, double, XStretchFactor) FIELD(slcl_stretch_factors, double, YStretchFactor)
STRUCT(slcl_xy_calibration_settings)
FIELD(slcl_xy_calibration_settings, unsigned int, XYCalibrationOptions)
FIELD(slcl_xy_calibration_settings, unsigned int, NewCalibrationFactor)
FIELD(slcl_xy_calibration_settings, double, RestrictionScaling) FIELD(slcl_xy_calibration_settings, double, ToleranceUM)
STRUCT(slcl_xy_calibration_interpolation_results)
#define RESULT(T, F) FIELD(slcl_xy_calibration_interpolation_results, T, F)
RESULT(double, MaxDeviationOverallMM) RESULT(double, StdDeviationOverallMM) RESULT(double, StdDeviationXMM)
RESULT(double, StdDeviationYMM) RESULT(double, RegularizationFactor) RESULT(double, NewXMinMM) RESULT(double, NewXMaxMM)
RESULT(double, NewYMinMM) RESULT(double, NewYMaxMM) RESULT(unsigned int, MaxPolyOrder) RESULT(unsigned int, GalvoLimitsReached)
STRUCT(slcl_ct5_table_readme_parameters)
FIELD(slcl_ct5_table_readme_parameters, double, ZRange) FIELD(slcl_ct5_table_readme_parameters, double, F1)
FIELD(slcl_ct5_table_readme_parameters, double, F2) FIELD(slcl_ct5_table_readme_parameters, double, F3)
FIELD(slcl_ct5_table_readme_parameters, double, F4)

/* Bits per millimetre of a table file that the stand-in did not write itself. */
#define NEUTRAL_CAL_FACTOR 1000u
#define MAX_TABLES 64
static const char HEADER[] = "slcl stand-in table";

typedef struct {
    uint64_t Handle; /* 0: free slot */
    int Is3d;        /* .ct5 tables are 3d, .ctb tables 2d */
    unsigned int CalFactor;
    slcl_stretch_factors Stretch;
    double Offset[3];
    slcl_abc_pol_coefficients Abc;
    slcl_ct5_table_readme_parameters Params;
} Table;

static Table tables[MAX_TABLES];
static uint64_t nextHandle = 1;
static int unlocked, logging;

VersionInfo *slcl_get_lib_version(void)
{
    VersionInfo *v = new_VersionInfo();
    v->Major = 0; v->Minor = 1; v->Revision = 0;
    return v;
}

/* There is no licence key in the stand-in: activation is always refused. */
unsigned int slcl_activate(uint64_t Password) { (void)Password; return ACTIVATION_CODE_INVALID; }

/* For tests and tries only (never called by the library, the example or any setting): 1 lets the
 * table calls past the licence check, 0 shuts them out again. */
void slcl_standin_unlock_for_tests(int Unlock) { unlocked = Unlock != 0; }

unsigned int slcl_enable_logging(void) { logging = 1; return NO_ERROR; }
unsigned int slcl_disable_logging(void) { logging = 0; return NO_ERROR; }

static unsigned int lookup(uint64_t handle, Table **t, const char *fn)
{
    unsigned int e = unlocked ? BAD_HANDLE : LIB_ACCESS_DENIED;
    for (int i = 0; e == BAD_HANDLE && i < MAX_TABLES; i++)
        if (handle != 0 && tables[i].Handle == handle) { *t = &tables[i]; e = NO_ERROR; }
    if (logging) fprintf(stderr, "slcl: %s(%llu): %u\n", fn, (unsigned long long)handle, e);
    return e;
}
#define TABLE(h) Table *t; unsigned int e = lookup(h, &t, __func__); if (e) return e
#define TABLE3D(h) TABLE(h); if (!t->Is3d) return TABLE_NOT_3D

/* 2 for .ct5, 1 for .ctb, 0 for any other extension. */
static int kind(const char *name)
{
    const char *dot = name ? strrchr(name, '.') : NULL;
    return !dot ? 0 : !strcasecmp(dot, ".ct5") ? 2 : !strcasecmp(dot, ".ctb") ? 1 : 0;
}

static unsigned int save(const Table *t, const char *name)
{
    if (!name) return NO_ERROR;
    if (!kind(name)) return WRONG_FILE_EXTENSION;
    FILE *f = fopen(name, "w");
    if (!f) return COULD_NOT_OPEN_CORR_FILE;
    fprintf(f, "%s\n%u %.17g %.17g %.17g %.17g %.17g %.17g %.17g %.17g %.17g %.17g %.17g %.17g %.17g\n", HEADER,
            t->CalFactor, t->Stretch.XStretchFactor, t->Stretch.YStretchFactor, t->Offset[0], t->Offset[1], t->Offset[2],
            t->Abc.OffsetTermA, t->Abc.LinTermB, t->Abc.QuadTermC,
            t->Params.ZRange, t->Params.F1, t->Params.F2, t->Params.F3, t->Params.F4);
    return fclose(f) ? COULD_NOT_OPEN_CORR_FILE : NO_ERROR;
}
#define SAVED(name) return save(t, name)

static unsigned int add(const Table *src, uint64_t *handle)
{
    for (int i = 0; i < MAX_TABLES; i++)
        if (!tables[i].Handle) { tables[i] = *src; *handle = tables[i].Handle = nextHandle++; return NO_ERROR; }
    return INSUFFICIENT_MEMORY;
}

/* A file the stand-in wrote gets its state back; any other readable file loads as a neutral table. */
unsigned int slcl_load_correction_table(uint64_t *Handle, const char *CorrFilename, const char *ReadMeFilename)
{
    if (!unlocked) return LIB_ACCESS_DENIED;
    if (!kind(CorrFilename)) return WRONG_FILE_EXTENSION;
    Table t = { 0, kind(CorrFilename) == 2, NEUTRAL_CAL_FACTOR, { 1, 1 }, { 0, 0, 0 }, { 0, 1, 0 }, { 0, 0, 0, 0, 0 } };
    FILE *f = fopen(CorrFilename, "r");
    if (!f) return COULD_NOT_OPEN_CORR_FILE;
    char line[64] = "";
    int n = 14;
    if (fgets(line, sizeof line, f) && !strncmp(line, HEADER, strlen(HEADER)))
        n = fscanf(f, "%u %lf %lf %lf %lf %lf %lf %lf %lf %lf %lf %lf %lf %lf", &t.CalFactor,
                   &t.Stretch.XStretchFactor, &t.Stretch.YStretchFactor, &t.Offset[0], &t.Offset[1], &t.Offset[2],
                   &t.Abc.OffsetTermA, &t.Abc.LinTermB, &t.Abc.QuadTermC,
                   &t.Params.ZRange, &t.Params.F1, &t.Params.F2, &t.Params.F3, &t.Params.F4);
    fclose(f);
    if (n != 14) return WRONG_FILE_SIZE;
    if (ReadMeFilename) {
        /* The readme holds the five ct5 parameters: ZRange F1 F2 F3 F4. */
        slcl_ct5_table_readme_parameters *p = &t.Params;
        if (!(f = fopen(ReadMeFilename, "r"))) return COULD_NOT_OPEN_CORR_FILE;
        n = fscanf(f, "%lf %lf %lf %lf %lf", &p->ZRange, &p->F1, &p->F2, &p->F3, &p->F4);
        fclose(f);
        if (n != 5) return MISSING_README_PARAMS;
    }
    return add(&t, Handle);
}

unsigned int slcl_delete_correction_table_handle(uint64_t Handle)
{
    TABLE(Handle);
    t->Handle = 0;
    return NO_ERROR;
}

unsigned int slcl_save_correction_table(uint64_t Handle, const char *NewFilename) { TABLE(Handle); SAVED(NewFilename); }

static int rnd(double v) { return (int)floor(v + 0.5); }

/* Forward: x' = sx*x + ox, y' = sy*y + oy, z' = A + B*z + C*z^2 + oz (z == NULL: 2d). */
static void forward(const Table *t, unsigned int n, const int *x, const int *y, const int *z, int *rx, int *ry, int *rz)
{
    for (unsigned int i = 0; i < n; i++) {
        double zi = z ? z[i] : 0;
        int a = rnd(t->Stretch.XStretchFactor * x[i] + t->Offset[0]), b = rnd(t->Stretch.YStretchFactor * y[i] + t->Offset[1]);
        if (rz) rz[i] = rnd(t->Abc.OffsetTermA + t->Abc.LinTermB * zi + t->Abc.QuadTermC * zi * zi + t->Offset[2]);
        rx[i] = a; ry[i] = b;
    }
}

/* The exact inverse of forward; z takes the root of the ABC polynomial that tends to the linear one. */
static unsigned int inverse(const Table *t, unsigned int n, const int *x, const int *y, const int *z, int *rx, int *ry, int *rz)
{
    const slcl_abc_pol_coefficients *c = &t->Abc;
    if (t->Stretch.XStretchFactor == 0 || t->Stretch.YStretchFactor == 0) return SPLINE_INVERSION_FAILED;
    for (unsigned int i = 0; i < n; i++) {
        if (rz) {
            double d = c->LinTermB * c->LinTermB - 4 * c->QuadTermC * (c->OffsetTermA + t->Offset[2] - z[i]);
            double den = c->LinTermB + (c->LinTermB < 0 ? -1 : 1) * sqrt(d);
            if (d < 0 || den == 0) return SPLINE_INVERSION_FAILED;
            rz[i] = rnd(2 * (z[i] - c->OffsetTermA - t->Offset[2]) / den);
        }
        int a = rnd((x[i] - t->Offset[0]) / t->Stretch.XStretchFactor), b = rnd((y[i] - t->Offset[1]) / t->Stretch.YStretchFactor);
        rx[i] = a; ry[i] = b;
    }
    return NO_ERROR;
}

unsigned int slcl_transform_points_2d(uint64_t Handle, unsigned int NPoints, int *InputX, int *InputY, int *ResultX, int *ResultY)
{
    TABLE(Handle);
    forward(t, NPoints, InputX, InputY, NULL, ResultX, ResultY, NULL);
    return NO_ERROR;
}

unsigned int slcl_transform_points_2d_io(uint64_t Handle, unsigned int NPoints, int *IOX, int *IOY)
{
    return slcl_transform_points_2d(Handle, NPoints, IOX, IOY, IOX, IOY);
}

unsigned int slcl_transform_points_3d(uint64_t Handle, unsigned int NPoints, int *InputX, int *InputY, int *InputZ, int *ResultX, int *ResultY, int *ResultZ)
{
    TABLE3D(Handle);
    forward(t, NPoints, InputX, InputY, InputZ, ResultX, ResultY, ResultZ);
    return NO_ERROR;
}

unsigned int slcl_transform_points_3d_io(uint64_t Handle, unsigned int NPoints, int *IOX, int *IOY, int *IOZ)
{
    return slcl_transform_points_3d(Handle, NPoints, IOX, IOY, IOZ, IOX, IOY, IOZ);
}

unsigned int slcl_inverse_transform_points_2d(uint64_t Handle, unsigned int NPoints, int *InputX, int *InputY, int *ResultX, int *ResultY)
{
    TABLE(Handle);
    return inverse(t, NPoints, InputX, InputY, NULL, ResultX, ResultY, NULL);
}

unsigned int slcl_inverse_transform_points_2d_io(uint64_t Handle, unsigned int NPoints, int *IOX, int *IOY)
{
    return slcl_inverse_transform_points_2d(Handle, NPoints, IOX, IOY, IOX, IOY);
}

unsigned int slcl_inverse_transform_points_3d(uint64_t Handle, unsigned int NPoints, int *InputX, int *InputY, int *InputZ, int *ResultX, int *ResultY, int *ResultZ)
{
    TABLE3D(Handle);
    return inverse(t, NPoints, InputX, InputY, InputZ, ResultX, ResultY, ResultZ);
}

unsigned int slcl_inverse_transform_points_3d_io(uint64_t Handle, unsigned int NPoints, int *IOX, int *IOY, int *IOZ)
{
    return slcl_inverse_transform_points_3d(Handle, NPoints, IOX, IOY, IOZ, IOX, IOY, IOZ);
}

/* The image field z of each point is read; x and y do not depend on it in the stand-in's table. */
unsigned int slcl_inverse_transform_points_3d_fixed_z(uint64_t Handle, unsigned int NPoints, int *InputX, int *InputY, int *ImageFieldZ, int *ResultX, int *ResultY)
{
    TABLE3D(Handle);
    (void)ImageFieldZ;
    return inverse(t, NPoints, InputX, InputY, NULL, ResultX, ResultY, NULL);
}

unsigned int slcl_inverse_transform_points_3d_fixed_z_io(uint64_t Handle, unsigned int NPoints, int *IOX, int *IOY, int *ImageFieldZ)
{
    return slcl_inverse_transform_points_3d_fixed_z(Handle, NPoints, IOX, IOY, ImageFieldZ, IOX, IOY);
}

unsigned int slcl_get_z_distance(uint64_t Handle, int InputX, int InputY, int InputZ, int *ZDistance)
{
    TABLE3D(Handle);
    int x, y;
    forward(t, 1, &InputX, &InputY, &InputZ, &x, &y, ZDistance);
    return NO_ERROR;
}

unsigned int slcl_get_current_abc_coeffs(uint64_t Handle, slcl_abc_pol_coefficients *CurrentCoeffs)
{
    TABLE(Handle);
    *CurrentCoeffs = t->Abc;
    return NO_ERROR;
}

/* Least-squares fit ZControl = A + B*f + C*f^2 over the points (Cramer's rule on the normal equations). */
unsigned int slcl_do_abc_calibration(uint64_t Handle, uint16_t NPoints, int *FocalLengthsBit, int *ZControlBit, const char *NewFilename, slcl_abc_pol_coefficients *CalculatedCoeffs)
{
    TABLE3D(Handle);
    double s[5] = { 0 }, r[3] = { 0 };
    for (unsigned int i = 0; i < NPoints; i++)
        for (int k = 0; k < 5; k++) {
            double fk = pow(FocalLengthsBit[i], k);
            s[k] += fk;
            if (k < 3) r[k] += fk * ZControlBit[i];
        }
#define DET(a, b, c) (a[0] * (b[1] * c[2] - b[2] * c[1]) - b[0] * (a[1] * c[2] - a[2] * c[1]) + c[0] * (a[1] * b[2] - a[2] * b[1]))
    double c0[3] = { s[0], s[1], s[2] }, c1[3] = { s[1], s[2], s[3] }, c2[3] = { s[2], s[3], s[4] };
    double d = DET(c0, c1, c2);
    if (NPoints < 3 || d == 0) return CALCULATION_FAILED;
    t->Abc.OffsetTermA = DET(r, c1, c2) / d;
    t->Abc.LinTermB = DET(c0, r, c2) / d;
    t->Abc.QuadTermC = DET(c0, c1, r) / d;
    *CalculatedCoeffs = t->Abc;
    SAVED(NewFilename);
}

unsigned int slcl_set_abc_manually(uint64_t Handle, slcl_abc_pol_coefficients *NewCoeffs, const char *NewFilename)
{
    TABLE(Handle);
    t->Abc = *NewCoeffs;
    SAVED(NewFilename);
}

unsigned int slcl_get_current_stretch_factors(uint64_t Handle, slcl_stretch_factors *CurrentStretchFactors)
{
    TABLE(Handle);
    *CurrentStretchFactors = t->Stretch;
    return NO_ERROR;
}

/* Per axis, the stretch is multiplied by the least-squares ratio of targets to measurements; the
 * z offsets of the points are read but the stand-in's stretch does not depend on z. */
unsigned int slcl_do_stretch_calibration(uint64_t Handle, uint16_t NPoints, double *XTargetsMM, double *YTargetsMM, double *ZOffsetMM, double *XMeasurementsMM, double *YMeasurementsMM, const char *NewFilename, slcl_stretch_factors *CalculatedStretchFactors)
{
    TABLE(Handle);
    double tx = 0, mx = 0, ty = 0, my = 0;
    (void)ZOffsetMM;
    for (unsigned int i = 0; i < NPoints; i++) {
        tx += XTargetsMM[i] * XMeasurementsMM[i]; mx += XMeasurementsMM[i] * XMeasurementsMM[i];
        ty += YTargetsMM[i] * YMeasurementsMM[i]; my += YMeasurementsMM[i] * YMeasurementsMM[i];
    }
    if (mx == 0 || my == 0 || tx == 0 || ty == 0) return CALCULATION_FAILED;
    t->Stretch.XStretchFactor *= tx / mx;
    t->Stretch.YStretchFactor *= ty / my;
    *CalculatedStretchFactors = t->Stretch;
    SAVED(NewFilename);
}

unsigned int slcl_set_stretch_factors_manually(uint64_t Handle, slcl_stretch_factors *NewStretchFactors, const char *NewFilename)
{
    TABLE(Handle);
    t->Stretch = *NewStretchFactors;
    SAVED(NewFilename);
}

static void shift(Table *t, double xmm, double ymm, double zmm)
{
    t->Offset[0] += xmm * t->CalFactor; t->Offset[1] += ymm * t->CalFactor; t->Offset[2] += zmm * t->CalFactor;
}

unsigned int slcl_do_beam_tilt_calibration(uint64_t Handle, double OffsetXMM, double OffsetYMM, const char *NewFilename)
{
    TABLE(Handle);
    shift(t, OffsetXMM, OffsetYMM, 0);
    SAVED(NewFilename);
}

unsigned int slcl_get_current_calibration_factor(uint64_t Handle, unsigned int *CurrentCalFactor)
{
    TABLE(Handle);
    *CurrentCalFactor = t->CalFactor;
    return NO_ERROR;
}

/* The whole field is scaled by Desired/Current: stretch factors and offsets alike. */
unsigned int slcl_do_scale_calibration(uint64_t Handle, unsigned int DesiredCalFactor, unsigned int *NewCalFactor, const char *NewFilename)
{
    TABLE(Handle);
    if (DesiredCalFactor == 0 || t->CalFactor == 0) return CALCULATION_FAILED;
    double k = (double)DesiredCalFactor / t->CalFactor;
    t->Stretch.XStretchFactor *= k; t->Stretch.YStretchFactor *= k;
    for (int i = 0; i < 3; i++) t->Offset[i] *= k;
    *NewCalFactor = t->CalFactor = DesiredCalFactor;
    SAVED(NewFilename);
}

/* The z offset becomes the mean z control value found in focus at the measured points. */
unsigned int slcl_do_focus_calibration(uint64_t Handle, uint16_t NPoints, int *XMeasurementBit, int *YMeasurementBit, int *ZControlBit, const char *NewFilename)
{
    TABLE3D(Handle);
    double z = 0;
    (void)XMeasurementBit; (void)YMeasurementBit;
    if (NPoints == 0) return CALCULATION_FAILED;
    for (unsigned int i = 0; i < NPoints; i++) z += ZControlBit[i];
    t->Offset[2] = z / NPoints;
    SAVED(NewFilename);
}

static double norm(const double *v) { return sqrt(v[0] * v[0] + v[1] * v[1] + v[2] * v[2]); }

/* The surface calibrations check their geometry, then move the offsets by the reference point. */
unsigned int slcl_do_plane_calibration(uint64_t Handle, double *ReferencePointMM, double *NewXDirection, double *NewYDirection, const char *NewFilename)
{
    TABLE3D(Handle);
    double *a = NewXDirection, *b = NewYDirection;
    double cross[3] = { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
    if (norm(cross) == 0) return BAD_DIRECTION_VECTOR;
    shift(t, ReferencePointMM[0], ReferencePointMM[1], ReferencePointMM[2]);
    SAVED(NewFilename);
}

unsigned int slcl_do_cylinder_calibration(uint64_t Handle, double *ReferencePointMM, double *CylinderDirection, double CylinderRadiusMM, const char *NewFilename)
{
    TABLE3D(Handle);
    if (norm(CylinderDirection) == 0) return BAD_DIRECTION_VECTOR;
    if (CylinderRadiusMM <= 0) return RADIUS_TOO_SMALL;
    shift(t, ReferencePointMM[0], ReferencePointMM[1], ReferencePointMM[2]);
    SAVED(NewFilename);
}

unsigned int slcl_do_cone_calibration(uint64_t Handle, double *ReferencePointMM, double *ConeDirection, double ConeRadiusAtOriginMM, double ConeInclinationAngleRad, const char *NewFilename)
{
    TABLE3D(Handle);
    if (norm(ConeDirection) == 0) return BAD_DIRECTION_VECTOR;
    if (ConeRadiusAtOriginMM <= 0) return RADIUS_TOO_SMALL;
    if (fabs(ConeInclinationAngleRad) >= M_PI / 2) return ANGLE_OUT_OF_BOUNDS;
    shift(t, ReferencePointMM[0], ReferencePointMM[1], ReferencePointMM[2]);
    SAVED(NewFilename);
}

/* The offsets move by the centroid of the point cloud. */
unsigned int slcl_do_freeform_pointcloud_calibration(uint64_t Handle, unsigned int NPoints, double *XValuesMM, double *YValuesMM, double *ZValuesMM, const char *NewFilename)
{
    TABLE3D(Handle);
    double c[3] = { 0 };
    if (NPoints == 0) return CALCULATION_FAILED;
    for (unsigned int i = 0; i < NPoints; i++) { c[0] += XValuesMM[i]; c[1] += YValuesMM[i]; c[2] += ZValuesMM[i]; }
    shift(t, c[0] / NPoints, c[1] / NPoints, c[2] / NPoints);
    SAVED(NewFilename);
}

unsigned int slcl_convert_ctb_to_ct5(uint64_t CtbHandle, uint64_t *Ct5HandleNew, const char *NewCt5Filename)
{
    TABLE(CtbHandle);
    if (t->Is3d) return WRONG_TABLETYPE;
    if (NewCt5Filename && kind(NewCt5Filename) != 2) return WRONG_FILE_EXTENSION;
    Table ct5 = *t;
    ct5.Is3d = 1;
    if ((e = add(&ct5, Ct5HandleNew))) return e;
    return save(&ct5, NewCt5Filename);
}

/* Per axis a least-squares line measurement = a + b*target (bit targets in mm through the
 * calibration factor); the table is corrected by its inverse and the results come from the
 * residuals of the fit. */
static unsigned int xy(uint64_t Handle, unsigned int n, const double *tx, const double *ty, const int *bx, const int *by,
                       const double *mx, const double *my, const slcl_xy_calibration_settings *s,
                       slcl_xy_calibration_interpolation_results *r, slcl_callback cb, void *ctx, const char *name, const char *fn)
{
    Table *t;
    unsigned int e = lookup(Handle, &t, fn);
    if (e) return e;
    double fit[2][2], sq[2] = { 0, 0 }, max = 0, lo[2] = { INFINITY, INFINITY }, hi[2] = { -INFINITY, -INFINITY };
#define TARGET(k, i) (k ? (ty ? ty[i] : (double)by[i] / t->CalFactor) : (tx ? tx[i] : (double)bx[i] / t->CalFactor))
#define MEASURED(k, i) (k ? my[i] : mx[i])
    for (int k = 0; k < 2; k++) {
        double st = 0, sm = 0, stt = 0, stm = 0;
        for (unsigned int i = 0; i < n; i++) {
            double ti = TARGET(k, i);
            st += ti; sm += MEASURED(k, i); stt += ti * ti; stm += ti * MEASURED(k, i);
            lo[k] = fmin(lo[k], ti); hi[k] = fmax(hi[k], ti);
        }
        double d = n * stt - st * st;
        if (n < 2 || d == 0 || n * stm == st * sm) return CALCULATION_FAILED;
        fit[k][1] = (n * stm - st * sm) / d;
        fit[k][0] = (sm - fit[k][1] * st) / n;
    }
    for (unsigned int i = 0; i < n; i++) {
        double d2 = 0;
        for (int k = 0; k < 2; k++) {
            double res = MEASURED(k, i) - fit[k][0] - fit[k][1] * TARGET(k, i);
            sq[k] += res * res; d2 += res * res;
        }
        max = fmax(max, sqrt(d2));
    }
    if (s->NewCalibrationFactor) t->CalFactor = s->NewCalibrationFactor;
    r->MaxDeviationOverallMM = max;
    r->StdDeviationOverallMM = sqrt((sq[0] + sq[1]) / n);
    r->StdDeviationXMM = sqrt(sq[0] / n);
    r->StdDeviationYMM = sqrt(sq[1] / n);
    r->RegularizationFactor = 0; /* a straight line is fitted unregularised */
    r->NewXMinMM = lo[0]; r->NewXMaxMM = hi[0]; r->NewYMinMM = lo[1]; r->NewYMaxMM = hi[1];
    r->MaxPolyOrder = 1;
    r->GalvoLimitsReached = 0; /* axes whose corrected field leaves the int range of bits */
    for (int k = 0; k < 2; k++) {
        double *stretch = k ? &t->Stretch.YStretchFactor : &t->Stretch.XStretchFactor;
        *stretch /= fit[k][1];
        t->Offset[k] = (t->Offset[k] - fit[k][0] * t->CalFactor) / fit[k][1];
        if (fabs(*stretch * t->CalFactor) * fmax(fabs(lo[k]), fabs(hi[k])) + fabs(t->Offset[k]) > INT32_MAX) r->GalvoLimitsReached++;
    }
    if (cb) cb(fn, n, ctx);
    SAVED(name);
}

unsigned int slcl_xy_calibration_mm_targets_callback(uint64_t Handle, uint16_t NPoints, double *XTargetsMM, double *YTargetsMM, double *XMeasurementsMM, double *YMeasurementsMM, slcl_xy_calibration_settings *OtherParameters, slcl_xy_calibration_interpolation_results *InterpolationResults, slcl_callback Callback, void *Context, const char *NewFilename)
{
    return xy(Handle, NPoints, XTargetsMM, YTargetsMM, NULL, NULL, XMeasurementsMM, YMeasurementsMM, OtherParameters, InterpolationResults, Callback, Context, NewFilename, __func__);
}

unsigned int slcl_xy_calibration_mm_targets(uint64_t Handle, uint16_t NPoints, double *XTargetsMM, double *YTargetsMM, double *XMeasurementsMM, double *YMeasurementsMM, slcl_xy_calibration_settings *OtherParameters, slcl_xy_calibration_interpolation_results *InterpolationResults, const char *NewFilename)
{
    return xy(Handle, NPoints, XTargetsMM, YTargetsMM, NULL, NULL, XMeasurementsMM, YMeasurementsMM, OtherParameters, InterpolationResults, NULL, NULL, NewFilename, __func__);
}

unsigned int slcl_xy_calibration_bit_targets_callback(uint64_t Handle, uint16_t NPoints, int *XTargetsBit, int *YTargetsBit, double *XMeasurementsMM, double *YMeasurementsMM, slcl_xy_calibration_settings *OtherParameters, slcl_xy_calibration_interpolation_results *InterpolationResults, slcl_callback Callback, void *Context, const char *NewFilename)
{
    return xy(Handle, NPoints, NULL, NULL, XTargetsBit, YTargetsBit, XMeasurementsMM, YMeasurementsMM, OtherParameters, InterpolationResults, Callback, Context, NewFilename, __func__);
}

unsigned int slcl_xy_calibration_bit_targets(uint64_t Handle, uint16_t NPoints, int *XTargetsBit, int *YTargetsBit, double *XMeasurementsMM, double *YMeasurementsMM, slcl_xy_calibration_settings *OtherParameters, slcl_xy_calibration_interpolation_results *InterpolationResults, const char *NewFilename)
{
    return xy(Handle, NPoints, NULL, NULL, XTargetsBit, YTargetsBit, XMeasurementsMM, YMeasurementsMM, OtherParameters, InterpolationResults, NULL, NULL, NewFilename, __func__);
}

unsigned int slcl_set_ct5_parameters_manually(uint64_t Handle, slcl_ct5_table_readme_parameters *Params, const char *NewFilename)
{
    TABLE(Handle);
    t->Params = *Params;
    SAVED(NewFilename);
}
