/*
 * Stand-in for the native forecasting engine ffbatch.dll, which can't be had here.
 * It is not the real engine: it fits a least-squares straight line to the last series,
 * marks observations whose residual lies beyond 3 standard deviations as pulse
 * interventions, continues the line as the forecast with limits of 1.96 standard
 * deviations, and writes a plain DETAILS.HTM report. Built into libffbatch.so beside
 * SYRINEX.exe, where Mono finds it for DllImport("ffbatch.dll").
 */
#include <math.h>
#include <stdio.h>
#include <string.h>

#define NAME_LENGTH 22
#define MAX_NOB 10000
#define MAX_NF 1500
#define MAX_HIST 1500000
#define MAX_INTERVENTIONS 149

static void write_details(const char *spath, const unsigned char *name, short nobs, short nf,
                          double intercept, double slope, double r2, const double *y,
                          const double *pulse, const double *forecast)
{
    char path[1024], file[256] = "";
    FILE *f;
    int i;

    snprintf(path, sizeof path, "%s/current.inp", spath);
    if ((f = fopen(path, "r")) != NULL) {
        if (fgets(file, sizeof file, f) == NULL)
            file[0] = '\0';
        fclose(f);
    }
    snprintf(path, sizeof path, "%s/DETAILS.HTM", spath);
    if ((f = fopen(path, "w")) == NULL)
        return;
    fprintf(f, "<html><head><title>Details</title></head><body>\n");
    fprintf(f, "<h1>Series %.*s</h1>\n<p>File: %s</p>\n", NAME_LENGTH, (const char *)name, file);
    fprintf(f, "<p>Model: Y(t) = %g + %g * t, %d observations</p>\n", intercept, slope, nobs);
    fprintf(f, "<p>R squared: %g</p>\n<h2>Interventions</h2>\n<table>\n", r2);
    fprintf(f, "<tr><th>Observation</th><th>Type</th><th>Value</th><th>Effect</th></tr>\n");
    for (i = 0; i < nobs; i++)
        if (pulse[i] != 0)
            fprintf(f, "<tr><td>%d</td><td>Pulse</td><td>%g</td><td>%g</td></tr>\n", i + 1, y[i], pulse[i]);
    fprintf(f, "</table>\n<h2>Forecasts</h2>\n<table>\n");
    fprintf(f, "<tr><th>Period</th><th>Forecast</th><th>Lower</th><th>Upper</th></tr>\n");
    for (i = 0; i < nf; i++)
        fprintf(f, "<tr><td>%d</td><td>%g</td><td>%g</td><td>%g</td></tr>\n", nobs + i + 1,
                forecast[i], forecast[nf + i], forecast[2 * nf + i]);
    fprintf(f, "</table>\n</body></html>\n");
    fclose(f);
}

void AUTOBOX(short *icaller, char *spath, short *objective, short *dataprop, unsigned char *names,
             short *datatype, double *hist, double *fut, double *ret, short *modelp,
             unsigned char *model, unsigned char *finaleq, double *forecast, double *fit,
             double *resid, double *adjusted, double *xinterv, double *stats, short *returnc,
             short *ilen)
{
    short nseries = dataprop[0], nobs = dataprop[4], nf = dataprop[5];
    int stride = nobs + nf, s, i, futblocks = 0, nint = 0;
    double sx = 0, sy = 0, sxx = 0, sxy = 0, sse = 0, sst = 0, mean, slope, intercept, sd, r2;
    double *y, pulse[MAX_NOB];

    (void)icaller; (void)objective; (void)ret; (void)model; (void)finaleq; (void)ilen;

    if (nseries < 1 || nobs < 3 || nobs > MAX_NOB) {
        *returnc = 1;
        return;
    }
    if (nf > MAX_NF || (long)nseries * stride > MAX_HIST) {
        *returnc = 2;
        return;
    }

    /* The history comes back with room for the forecast period after every series: the future
       values of a series of type 1 to 3 (one block each, in series order), else zeros; the last
       series gets its forecasts there below. */
    for (s = 0; s < nseries; s++)
        if (datatype[s] >= 1 && datatype[s] <= 3)
            futblocks++;
    for (s = nseries - 1; s >= 0; s--) {
        memmove(hist + (long)s * stride, hist + (long)s * nobs, nobs * sizeof(double));
        if (datatype[s] >= 1 && datatype[s] <= 3)
            memcpy(hist + (long)s * stride + nobs, fut + (long)--futblocks * nf, nf * sizeof(double));
        else
            memset(hist + (long)s * stride + nobs, 0, nf * sizeof(double));
    }
    y = hist + (long)(nseries - 1) * stride;

    for (i = 0; i < nobs; i++) {
        sx += i + 1;
        sy += y[i];
        sxx += (double)(i + 1) * (i + 1);
        sxy += (i + 1) * y[i];
    }
    mean = sy / nobs;
    slope = (sxy - sx * sy / nobs) / (sxx - sx * sx / nobs);
    intercept = mean - slope * sx / nobs;
    for (i = 0; i < nobs; i++) {
        fit[i] = intercept + slope * (i + 1);
        resid[i] = y[i] - fit[i];
        sse += resid[i] * resid[i];
        sst += (y[i] - mean) * (y[i] - mean);
    }
    sd = sqrt(sse / (nobs - 2));
    r2 = sst > 0 ? 1 - sse / sst : 1;

    for (i = 0; i < nobs; i++) {
        pulse[i] = 0;
        adjusted[i] = y[i];
        if (nint < MAX_INTERVENTIONS && sd > 1e-9 * (fabs(mean) + 1) && fabs(resid[i]) > 3 * sd) {
            adjusted[i] = fit[i];
            pulse[i] = resid[i];
            xinterv[5 * nint] = 1;
            xinterv[5 * nint + 1] = i + 1;
            xinterv[5 * nint + 2] = resid[i];
            xinterv[5 * nint + 3] = resid[i] / sd;
            xinterv[5 * nint + 4] = fit[i];
            nint++;
        }
    }

    for (i = 0; i < nf; i++) {
        forecast[i] = intercept + slope * (nobs + i + 1);
        forecast[nf + i] = forecast[i] - 1.96 * sd;
        forecast[2 * nf + i] = forecast[i] + 1.96 * sd;
        y[nobs + i] = forecast[i];
    }

    modelp[0] = nf;
    modelp[3] = 5 * nint;
    modelp[4] = nobs;
    modelp[5] = nobs;
    modelp[6] = nobs;
    modelp[7] = 3 * nf;
    stats[0] = r2;
    stats[4] = nf;
    dataprop[4] = stride;
    *returnc = 0;

    write_details(spath, names + (nseries - 1) * NAME_LENGTH, nobs, nf, intercept, slope, r2, y,
                  pulse, forecast);
}
